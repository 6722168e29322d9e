/*
 * Stand-in for the DOTween plug-in (which can't be had here). A tween moves its target's value from
 * where it stands when the tween starts (after its delay) to the end value over the duration, with
 * a few eases; a 0 s tween applies at once and completes on the next update. Loops, OnComplete,
 * Kill/DOKill and Sequences (Append, AppendInterval, AppendCallback) are kept. The engine stand-in
 * updates the tweens once a frame; a tween whose target was destroyed stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InSine,
        OutSine,
        OutCirc
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int frames;
        internal float looped;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool inSequence;

        /// <summary>Advances to the given time since the tween's start; true once it is over.</summary>
        internal abstract bool Goto(float time);

        internal abstract void Rewind();

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal float Length
        {
            get { return delay + duration; }
        }

        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            if (complete)
            {
                Goto(float.MaxValue);
                Complete();
            }
            killed = true;
        }

        internal void Complete()
        {
            if (onComplete != null)
            {
                try
                {
                    onComplete();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private Vector3 start;
        private Vector3 end;
        private bool started;

        internal Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            // A tween of zero or less duration sets its end value here, at creation, before any
            // delay set later can count. DOTween applies it only when the tween starts, after its
            // delay.
            if (duration <= 0)
            {
                setter(end);
            }
        }

        internal override bool Goto(float time)
        {
            if (time < delay || TargetGone)
            {
                return TargetGone;
            }
            if (!started)
            {
                started = true;
                start = getter();
            }
            float t = duration <= 0 ? 1 : Math.Min(1, (time - delay) / duration);
            float e = Eased(ease, t);
            setter(start + (end - start) * e);
            return t >= 1;
        }

        internal override void Rewind()
        {
            if (loopType == LoopType.Incremental)
            {
                Vector3 step = end - start;
                start = end;
                end += step;
            }
            else if (loopType == LoopType.Yoyo)
            {
                Vector3 from = start;
                start = end;
                end = from;
            }
        }

        private static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InSine:
                    return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, object>> items = new List<KeyValuePair<float, object>>();
        private readonly HashSet<object> finished = new HashSet<object>();

        internal Sequence()
        {
            // The ease set here, or later by SetEase, is never read by Goto, so a Sequence runs
            // its items on plain time. DOTween eases a whole sequence's timeline by it.
            ease = Ease.Linear;
        }

        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            tween.inSequence = true;
            items.Add(new KeyValuePair<float, object>(duration, tween));
            // A nested tween adds only its delay and one duration, so its loops are not counted in
            // the sequence's length, and Goto plays it once. DOTween counts a nested tween's
            // finite loops.
            duration += tween.Length;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new KeyValuePair<float, object>(duration, callback));
            return this;
        }

        public Sequence Play()
        {
            return this;
        }

        internal override bool Goto(float time)
        {
            foreach (var item in items.ToList())
            {
                if (time < item.Key + delay || finished.Contains(item.Value) || killed)
                {
                    continue;
                }
                if (item.Value is TweenCallback callback)
                {
                    finished.Add(callback);
                    try
                    {
                        callback();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
                else if (item.Value is Tween tween && tween.Goto(time - item.Key - delay))
                {
                    finished.Add(tween);
                    if (!tween.TargetGone)
                    {
                        tween.Complete();
                    }
                }
            }
            return time >= Length;
        }

        internal override void Rewind()
        {
            finished.Clear();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            tweens.Add(sequence);
            return sequence;
        }

        /// <summary>
        /// DOTween's To has no target argument and gets a target through SetTarget; this one takes
        /// the target first. DOTween.Kill and DOKill find tweens by it, and a destroyed Unity
        /// object as target stops the tween.
        /// </summary>
        public static Tweener To(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(target, () => new Vector3(getter(), 0), v => setter(v.x), new Vector3(endValue, 0), duration));
        }

        internal static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new Tweener(target, getter, setter, endValue, duration));
        }

        private static Tweener Add(Tweener tweener)
        {
            tweens.Add(tweener);
            return tweener;
        }

        public static int Kill(object target, bool complete = false)
        {
            List<Tween> found = tweens.Where(t => t.target == target && !t.killed).ToList();
            foreach (Tween tween in found)
            {
                tween.Kill(complete);
            }
            return found.Count;
        }

        /// <summary>
        /// Not DOTween API: advances every playing tween by a frame, measured as the engine stand-in
        /// measures a WaitForSeconds; the engine calls it once a frame.
        /// </summary>
        public static void Update()
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.killed || tween.TargetGone)
                {
                    tweens.Remove(tween);
                    continue;
                }
                float elapsed = Time.Seconds(++tween.frames) - tween.looped;
                if (!tween.Goto(elapsed))
                {
                    continue;
                }
                if (tween.loops < 0 || --tween.loops > 0)
                {
                    tween.looped += tween.Length > 0 ? tween.Length : elapsed;
                    tween.Rewind();
                    continue;
                }
                tweens.Remove(tween);
                if (!tween.killed && !tween.TargetGone)
                {
                    tween.killed = true;
                    tween.Complete();
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.position, v => t.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), endValue, duration);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            // Each Euler angle is tweened on its own by plain subtraction, so going from 350 to 10
            // degrees turns 340 degrees back. DOTween's DORotate, by default, takes the shorter
            // way round.
            return DOTween.To(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return DOTween.To(r, () => r.color.a, a => r.color = new Color(r.color.r, r.color.g, r.color.b, a), endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.To(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.To(g, () => g.alpha, a => g.alpha = a, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
