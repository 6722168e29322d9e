/*
 * Stand-in for the Unity engine's player loop (which can't be had here). Engine is not Unity API:
 * it is the part a host program drives, as the Unity player would: build a scene, run frames of a
 * fixed Time.deltaTime, pass on the application's pause. A frame runs Start, FixedUpdate, the mouse
 * messages, Update, the tweens (DOTween updates in the Update phase), coroutines, LateUpdate, OnGUI
 * and then the destroys, as Unity does; an exception in any of them is logged and the frame goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static string buildingScene;
        private static readonly List<Component> pendingAwake = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static GameObject mouseTarget;
        private static readonly List<Action> later = new List<Action>();

        /// <summary>Runs a scene builder: Awake and OnEnable wait until the whole scene stands.</summary>
        public static void BuildScene(string sceneName, Action builder)
        {
            string previous = buildingScene;
            buildingScene = sceneName;
            try
            {
                builder();
            }
            finally
            {
                buildingScene = previous;
            }
            if (previous == null)
            {
                List<Component> pending = pendingAwake.ToList();
                pendingAwake.Clear();
                foreach (Component component in pending)
                {
                    if (component.gameObject.activeInHierarchy)
                    {
                        Wake(component);
                    }
                }
            }
        }

        /// <summary>Makes an object and its children a prefab: an asset outside the scene.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform)
            {
                MakePrefab(child.gameObject);
            }
            return go;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (Action action in later.ToList())
            {
                later.Remove(action);
                Run(action);
            }
            SceneManagement.SceneManager.RunPending();
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or
            // more times a frame depending on how much time has passed against its fixed timestep.
            Broadcast("FixedUpdate");
            MouseMessages();
            RunStarts();
            Broadcast("Update");
            DG.Tweening.DOTween.Update();
            RunCoroutines();
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            ProcessDestroys();
        }

        /// <summary>Tells every script that the application pauses or resumes.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in Behaviours())
            {
                Call(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>Runs an action at the start of the next frame (an SDK's answer, say).</summary>
        internal static void Later(Action action)
        {
            later.Add(action);
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Added(Component component)
        {
            if (buildingScene != null)
            {
                pendingAwake.Add(component);
            }
            else if (component.gameObject.activeInHierarchy)
            {
                Wake(component);
            }
        }

        internal static void Instantiated(GameObject copy)
        {
            foreach (Component component in Hierarchy(copy).SelectMany(go => go.components).ToList())
            {
                Added(component);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (buildingScene != null)
            {
                return;
            }
            foreach (GameObject item in ActivePart(go).ToList())
            {
                foreach (Component component in item.components.ToList())
                {
                    if (nowActive)
                    {
                        Wake(component);
                    }
                    else if (component is Behaviour b && b.awoken)
                    {
                        if (b.enabled)
                        {
                            Call(b, "OnDisable");
                        }
                        StopCoroutines(b);
                    }
                }
            }
        }

        private static void Wake(Component component)
        {
            if (component is Behaviour b && !component.destroyed)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    Call(b, "OnEnable");
                }
            }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
            {
                foreach (GameObject item in Hierarchy(child.gameObject))
                {
                    yield return item;
                }
            }
        }

        /// <summary>The object and the children under it that are active of themselves.</summary>
        private static IEnumerable<GameObject> ActivePart(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.Where(c => c.gameObject.activeSelf).ToList())
            {
                foreach (GameObject item in ActivePart(child.gameObject))
                {
                    yield return item;
                }
            }
        }

        internal static string PathOf(Transform t)
        {
            return ReferenceEquals(t.parent, null) ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
        }

        private static List<Behaviour> Behaviours()
        {
            return objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Behaviour>())
                .Where(b => b.awoken && b.enabled).ToList();
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                List<Behaviour> toStart = Behaviours().Where(b => !b.started).ToList();
                if (toStart.Count == 0)
                {
                    return;
                }
                foreach (Behaviour b in toStart)
                {
                    if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    Call(b, message);
                }
            }
        }

        private static void MouseMessages()
        {
            if (Input.GetMouseButtonDown(0) && Camera.main != null)
            {
                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Only enabled BoxCollider2D components on active objects are hit-tested here. The
                // one whose Renderer has the highest sortingOrder wins, and a collider with no
                // Renderer counts as 0. Unity sends mouse messages to objects with any kind of
                // collider, 2D or 3D.
                mouseTarget = objects.Where(go => go.activeInHierarchy)
                    .SelectMany(go => go.components.OfType<BoxCollider2D>())
                    .Where(c => c.enabled && c.Contains(point))
                    .OrderBy(c => c.GetComponent<Renderer>() == null ? 0 : c.GetComponent<Renderer>().sortingOrder)
                    .Select(c => c.gameObject).LastOrDefault();
                SendMouse("OnMouseDown");
            }
            else if (Input.GetMouseButton(0))
            {
                SendMouse("OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0))
            {
                SendMouse("OnMouseUp");
                mouseTarget = null;
            }
        }

        private static void SendMouse(string message)
        {
            if (mouseTarget != null && mouseTarget.activeInHierarchy)
            {
                foreach (MonoBehaviour b in mouseTarget.components.OfType<MonoBehaviour>().ToList())
                {
                    Call(b, message);
                }
            }
        }

        private static void ProcessDestroys()
        {
            List<Object> queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object obj in queue)
            {
                if (obj.destroyed)
                {
                    continue;
                }
                if (obj is GameObject go)
                {
                    Transform parent = go.transform.parent;
                    foreach (GameObject item in Hierarchy(go).ToList())
                    {
                        bool wasActive = item.activeInHierarchy;
                        foreach (Component component in item.components.ToList())
                        {
                            DestroyComponent(component, wasActive);
                        }
                        item.destroyed = true;
                        objects.Remove(item);
                    }
                    if (!ReferenceEquals(parent, null))
                    {
                        parent.children.Remove(go.transform);
                    }
                }
                else if (obj is Component component)
                {
                    DestroyComponent(component, component.gameObject.activeInHierarchy);
                    component.gameObject.components.Remove(component);
                }
                else
                {
                    obj.destroyed = true;
                }
            }
        }

        private static void DestroyComponent(Component component, bool wasActive)
        {
            if (component is Behaviour b && b.awoken)
            {
                if (wasActive && b.enabled)
                {
                    Call(b, "OnDisable");
                }
                Call(b, "OnDestroy");
                StopCoroutines(b);
            }
            component.destroyed = true;
        }

        /// <summary>Calls a message on one script if it has it; an exception is logged.</summary>
        internal static bool Call(object target, string name, params object[] args)
        {
            MethodInfo method = Methods(target.GetType(), name).FirstOrDefault(m => Fits(m, args.Length == 1 ? args[0] : null, args.Length == 1));
            if (method == null)
            {
                return false;
            }
            try
            {
                object[] actual = method.GetParameters().Length == 0 ? new object[0] : args.Length == 0 ? new object[] { null } : args;
                object result = method.Invoke(target, actual);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    received |= hasValue ? Call(b, name, value) : Call(b, name);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            return Methods(type, name).First(m => Fits(m, value, value != null));
        }

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
                }
                found = list.ToArray();
                methods[(type, name)] = found;
            }
            return found;
        }

        private static bool Fits(MethodInfo method, object value, bool hasValue)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0)
            {
                return true;
            }
            if (parameters.Length != 1 || !hasValue)
            {
                return false;
            }
            return value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner))
            {
                c.stopped = true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.stopped || c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.stopped = true;
                    coroutines.Remove(c);
                }
                else if (c.Ready())
                {
                    Step(c);
                }
            }
        }

        private static void Step(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.stopped)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.stack.Clear();
                    break;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.Wait(current);
                return;
            }
            c.done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped;
        internal bool done;
        private object waitingOn;
        private int waitFrom;

        internal void Wait(object instruction)
        {
            waitingOn = instruction;
            waitFrom = Time.frameCount;
        }

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case WaitForSeconds wait:
                    return Time.Seconds(Time.frameCount - waitFrom) >= wait.seconds;
                case Coroutine other:
                    return other.done || other.stopped;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return Time.frameCount > waitFrom;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
