// Stand-in for Unity's player loop (the engine is not available here): simulated time with a fixed
// step, messages found by name, Invoke timers, coroutines, deferred Destroy, scene loading by
// registered builders, and Time. The start and the tests drive it with Engine.Step/Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Time advances only in Engine.Step, by exactly fixedDeltaTime per frame, so deltaTime always
    /// equals fixedDeltaTime and fixedTime equals time, unlike Unity, where frame time varies and
    /// fixedTime can lag behind time.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return time; } }
        public static int frameCount { get; internal set; }
    }

    public static class Engine
    {
        internal class InvokeTimer
        {
            public string method;
            public float due;
            public float rate;
            public bool cancelled;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static List<Behaviour> pendingAwake;
        static string pendingScene;
        static AsyncOperation pendingOperation;

        public static string activeScene { get; private set; } = "";
        public static bool quitting { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static GameObject Prefab(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is Behaviour b)
                {
                    behaviours.Remove(b);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Prefab(child.gameObject);
            }
            return go;
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - Time.fixedDeltaTime / 2;
            while (Time.time < end && !quitting)
            {
                Step();
            }
        }

        /// <summary>
        /// Each Step runs FixedUpdate and Physics.Step exactly once, whereas Unity runs zero or
        /// more fixed steps per frame; behaviours are called in the order they were registered,
        /// while Unity leaves script order unspecified unless an execution order is set.
        /// </summary>
        public static void Step()
        {
            Time.deltaTime = Time.fixedDeltaTime;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            InControl.PlayerActionSet.UpdateListening();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.onEnableCalled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            }
            Broadcast("FixedUpdate");
            Physics.Step();
            Broadcast("Update");
            RunInvokes();
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.Tick();
            }
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            foreach (var entry in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            // Async loading is simulated: progress rises by 0.1 each Step until it reaches 0.9,
            // and the Step after that loads the scene and sets isDone, while Unity's progress
            // follows the real loading work; a load with no operation happens at the end of the
            // next Step.
            if (pendingOperation != null && pendingOperation.progress < 0.9f)
            {
                pendingOperation.progress += 0.1f;
            }
            else if (pendingScene != null)
            {
                string scene = pendingScene;
                AsyncOperation operation = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                LoadNow(scene);
                if (operation != null)
                {
                    operation.isDone = true;
                    operation.progress = 1f;
                }
            }
        }

        public static void Quit()
        {
            if (quitting)
            {
                return;
            }
            quitting = true;
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.awoken)
                {
                    SendMessage(b, "OnApplicationQuit");
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeScene = "";
            quitting = false;
            Time.time = 0;
            Time.frameCount = 0;
            Input.Reset();
            Cursor.visible = true;
            Mirror.NetworkServer.active = false;
            Mirror.NetworkClient.active = false;
        }

        internal static void LoadScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            pendingOperation = operation;
        }

        static void LoadNow(string name)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent is null && !o.dontDestroyOnLoad).ToList())
            {
                DestroyNow(go);
            }
            destroyQueue.RemoveAll(d => d.target.destroyed);
            activeScene = name;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Deferred(build);
        }

        internal static void Deferred(Action build)
        {
            bool outer = pendingAwake == null;
            if (outer)
            {
                pendingAwake = new List<Behaviour>();
            }
            build();
            if (outer)
            {
                List<Behaviour> waiting = pendingAwake;
                pendingAwake = null;
                foreach (Behaviour b in waiting)
                {
                    Refresh(b);
                }
            }
        }

        internal static void Attach(Component component)
        {
            if (component is Behaviour b && !component.gameObject.isAsset)
            {
                behaviours.Add(b);
                Refresh(b);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.isAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Refresh(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        public static void RefreshAll()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                Refresh(b);
            }
        }

        internal static void Refresh(Behaviour b)
        {
            GameObject go = b.gameObject;
            if (go.isAsset)
            {
                return;
            }
            if (pendingAwake != null)
            {
                if (!pendingAwake.Contains(b))
                {
                    pendingAwake.Add(b);
                }
                return;
            }
            // Awake and OnEnable also wait for b.NetworkReady, a condition Unity's lifecycle does
            // not have; until it holds, a behaviour on an active object stays unawoken, or gets
            // OnDisable if it was already enabled.
            bool live = !b.destroyed && go.activeInHierarchy && b.NetworkReady;
            if (!b.awoken && live)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            bool on = live && b.enabled && b.awoken;
            if (on && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                SendMessage(b, "OnEnable");
            }
            else if (!on && b.onEnableCalled)
            {
                b.onEnableCalled = false;
                SendMessage(b, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                foreach (Coroutine coroutine in coroutines.Where(c => c.owner == b))
                {
                    coroutine.done = true;
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                go.destroyed = true;
                go.transform.parentValue?.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            target.destroyed = true;
            if (target is Behaviour b)
            {
                if (b.onEnableCalled)
                {
                    b.onEnableCalled = false;
                    SendMessage(b, "OnDisable");
                }
                if (b.awoken)
                {
                    SendMessage(b, "OnDestroy");
                }
                behaviours.Remove(b);
            }
            if (target is Component component && !(target is Transform))
            {
                component.gameObject.components.Remove(component);
            }
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.onEnableCalled && b.started && !b.destroyed)
                {
                    SendMessage(b, message);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!(b is MonoBehaviour mb) || mb.invokes.Count == 0 || mb.destroyed || !mb.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (InvokeTimer timer in mb.invokes.ToArray())
                {
                    if (timer.cancelled || timer.due > Time.time)
                    {
                        continue;
                    }
                    if (timer.rate > 0)
                    {
                        timer.due += timer.rate;
                    }
                    else
                    {
                        mb.invokes.Remove(timer);
                    }
                    if (!SendMessage(mb, timer.method))
                    {
                        Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + timer.method + " couldn't be called.");
                    }
                }
            }
        }

        internal static bool SendMessage(Object target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached != null && cached.GetParameters().Length == argCount ? cached : null;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
            }
            messageCache[(type, message)] = found;
            return found;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Only isDone and progress are modelled; there is no allowSceneActivation or completed event,
    /// unlike Unity's AsyncOperation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float resumeTime;
        int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Tick()
        {
            if (done)
            {
                return;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            if (Time.frameCount < resumeFrame || Time.time < resumeTime - 1e-4f
                || waiting is Coroutine c && !c.done || waiting is AsyncOperation op && !op.isDone)
            {
                return;
            }
            Advance();
        }

        internal void Advance()
        {
            waiting = null;
            resumeTime = 0;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    resumeTime = Time.time + wait.seconds;
                }
                waiting = current;
                resumeFrame = Time.frameCount + 1;
                return;
            }
            done = true;
        }
    }
}
