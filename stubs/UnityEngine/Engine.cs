// Stand-in for Unity's player loop: the frame driver, lifecycle messages, coroutines and pointer input, called by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        internal static bool suspended;

        /// <summary>
        /// One frame: a pending scene load, Time + 1/60 s, UniRx's scheduler, Start (once) and Update of active enabled
        /// behaviours, coroutines, UniRx's frame observables, then the objects whose destruction is due.
        /// </summary>
        public static void Step()
        {
            SceneManager.LoadPending();
            Time.Set(Time.frameCount + 1);
            Guard(UniRx.EngineHooks.AdvanceScheduler);
            var live = behaviours.ToList();
            foreach (var b in live)
                if (b.onEnabled && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (var b in live)
                if (b.onEnabled && b.started)
                    Call(b, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                    c.done = true;
                else if (c.frame < Time.frameCount)
                    Resume(c);
            coroutines.RemoveAll(c => c.done);
            Guard(UniRx.EngineHooks.RunFrame);
            Input.NextFrame();
            for (int i = 0; i < destroyQueue.Count; i++)
                if (destroyQueue[i].due <= Time.time)
                {
                    var obj = destroyQueue[i].obj;
                    destroyQueue.RemoveAt(i--);
                    DestroyNow(obj);
                }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                Step();
        }

        public static void Run(float seconds) => RunFrames((int)Math.Ceiling(seconds * 60 - 0.001));

        /// <summary>Destroys every scene object, clears the registries (scenes, resources, opened URLs, deep links), time back to 0.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.scene != null && o.transform.parent == null).ToList())
                DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            SceneManager.builders.Clear();
            SceneManager.active = null;
            SceneManager.pending = null;
            Resources.assets.Clear();
            Application.Reset();
            Time.Set(0);
            Time.timeScale = 1;
            Random.rng = new System.Random(0);
            Input.touches = new Touch[0];
            RenderTexture.active = null;
            UniRx.EngineHooks.Reset();
        }

        /// <summary>Makes go (built with new GameObject) an asset outside every scene: no lifecycle, cloned by Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.transform.Link(null);
            go.SetScene(null);
            SyncTree(go);
            return go;
        }

        /// <summary>A tap on go: pointer down, up and click, each to the handlers on go or its nearest parent that has one. False when go is inactive.</summary>
        public static bool Click(GameObject go) => Hold(go, 0);

        /// <summary>Press and hold: pointer down, the given game time passes, then pointer up and click.</summary>
        public static bool Hold(GameObject go, float seconds = 1)
        {
            if (!Press(go))
                return false;
            Run(seconds);
            Release(go);
            return true;
        }

        /// <summary>The OS launching the game with a link: sets Application.absoluteURL and raises Application.deepLinkActivated.</summary>
        public static void LaunchUrl(string url) => Application.Launch(url);

        static bool Press(GameObject go)
        {
            if (!go.activeInHierarchy)
                return false;
            // The raycast asks every graphic filter on screen, as Unity's raycaster does.
            foreach (var filter in Active<ICanvasRaycastFilter>())
                filter.IsRaycastLocationValid(default, null);
            // Touch 0 at the object's screen point (the stand-in's cameras map world to screen as is).
            var p = go.transform.position;
            Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(p.x, p.y) } };
            Input.held = true;
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData()));
            return true;
        }

        static void Release(GameObject go)
        {
            // A touch no frame has seen yet stays Began for one frame, then Ends.
            Input.held = false;
            if (Input.touches[0].phase != TouchPhase.Began)
                Input.touches[0].phase = TouchPhase.Ended;
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(new PointerEventData()));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData()));
        }

        static void Send<T>(GameObject go, Action<T> handle)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.components.Where(c => c is T && (c is not Behaviour b || b.isActiveAndEnabled)).Cast<T>().ToList();
                if (handlers.Count == 0)
                    continue;
                handlers.ForEach(h => Guard(() => handle(h)));
                return;
            }
        }

        internal static List<T> Active<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>())
                .Where(c => c is not Behaviour b || b.enabled).ToList();

        /// <summary>Brings b's Awake/OnEnable/OnDisable in line with its object's activity (not while a scene is built).</summary>
        internal static void Sync(MonoBehaviour b)
        {
            if (suspended || b.destroyed)
                return;
            if (b.gameObject.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            var on = b.isActiveAndEnabled && !b.destroyed;
            if (on != b.onEnabled)
            {
                b.onEnabled = on;
                Call(b, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (suspended)
                return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                Sync(b);
            foreach (var child in go.transform.children.ToList())
                SyncTree(child.gameObject);
        }

        /// <summary>Awake then OnEnable for every behaviour of the scene, by [DefaultExecutionOrder] then creation.</summary>
        internal static void Awaken(Scene scene)
        {
            foreach (var b in behaviours.Where(b => b.gameObject.scene == scene).ToList())
                Sync(b);
        }

        /// <summary>Keeps behaviours sorted by [DefaultExecutionOrder], then by creation.</summary>
        internal static void Add(MonoBehaviour b)
        {
            var order = Order(b);
            behaviours.Insert(behaviours.FindLastIndex(x => Order(x) <= order) + 1, b);
        }

        static int Order(MonoBehaviour b)
        {
            var type = b.GetType();
            if (!orders.TryGetValue(type, out var order))
                orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            return order;
        }

        static void Call(MonoBehaviour b, string message)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[(type, message)] = m;
            }
            if (m != null)
                Guard(() => m.Invoke(b, null));
        }

        /// <summary>As in Unity, a script's exception is logged and the frame goes on.</summary>
        static void Guard(Action act)
        {
            try
            {
                act();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                go.transform.Link(null);
                Kill(go);
            }
            else if (obj is Component c)
            {
                Drop(c);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToList())
                Drop(c);
            foreach (var child in go.transform.children.ToList())
                Kill(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Drop(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    Call(b, "OnDisable");
                }
                Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, frame = Time.frameCount };
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        /// <summary>Runs the routine to its next wait: null (or any other value) waits a frame, a nested IEnumerator runs in
        /// place until it ends, an AsyncOperation or Coroutine until it is done.</summary>
        static void Resume(Coroutine c)
        {
            try
            {
                while (!c.done)
                {
                    if (c.wait is AsyncOperation { isDone: false } || c.wait is Coroutine { done: false })
                        return;
                    c.wait = null;
                    var top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        c.done = c.stack.Count == 0;
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                        c.stack.Push(nested);
                    else if (top.Current is AsyncOperation || top.Current is Coroutine)
                        c.wait = top.Current;
                    else
                        return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal int frame;
        internal bool done;
    }
}
