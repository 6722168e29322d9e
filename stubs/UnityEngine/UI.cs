/*
 * Stand-in for Unity's UI, events, event system and scene manager (the engine can't be had here).
 * Graphics keep what they would draw; a button's onClick runs its listeners; scenes are built by
 * the builders that the host registers, and unloading one destroys its objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasRenderer : Component
    {
        private float alpha = 1;

        public void SetAlpha(float value)
        {
            alpha = value;
        }

        public float GetAlpha()
        {
            return alpha;
        }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer target = canvasRenderer;
            // The ignoreTimeScale argument is unused in this stub. When it is true, Unity's fade
            // runs on unscaled time.
            DG.Tweening.DOTween.To(this, () => target.GetAlpha(), a => target.SetAlpha(a), alpha, duration);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        public Image image
        {
            get { return GetComponent<Image>(); }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Only the namespace is used (NetworkCommon.cs); the game requests through WWW.</summary>
    public static class UnityWebRequest
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        /// <summary>Not Unity API: the host's builder for a scene, run when the scene loads.</summary>
        public static void RegisterScene(string sceneName, Action builder)
        {
            builders[sceneName] = builder;
        }

        public static void LoadScene(string sceneName)
        {
            // The scene is built at once in this stub. In Unity, LoadScene completes in the next
            // frame.
            Engine.BuildScene(sceneName, builders[sceneName]);
        }

        /// <summary>Builds the scene at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored here. In Unity, Single mode unloads the scenes already loaded.
            var operation = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            foreach (GameObject go in Engine.objects.Where(go => go.scene == sceneName && ReferenceEquals(go.transform.parent, null)).ToList())
            {
                Object.Destroy(go);
            }
            return new AsyncOperation { isDone = true };
        }

        internal static void RunPending()
        {
            var loads = pending.ToList();
            pending.Clear();
            foreach (var load in loads)
            {
                if (builders.TryGetValue(load.Key, out Action builder))
                {
                    Engine.BuildScene(load.Key, builder);
                }
                else
                {
                    Debug.LogError("Scene '" + load.Key + "' couldn't be loaded because it has not been added to the build settings");
                }
                load.Value.isDone = true;
            }
        }
    }
}
