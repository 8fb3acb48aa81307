// Stand-in for the Unity engine's player loop: messages (Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy) found by reflection, coroutines and their yields, Time stepped one frame at a time,
// async operations, destroying at the end of a frame and SceneManager. Engine is the stand-in's
// own entry point for the player (stubs/Player) and the tests: Reset, LoadScene, Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        internal static string activeScene = "";

        // Application.Quit 之后为 true，播放器据此结束
        public static bool quitRequested;

        public static IEnumerable<GameObject> Roots
        {
            get { return new List<GameObject>(roots); }
        }

        // 清空场景、时间与资源缓存（测试之间用）
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(roots))
            {
                DestroyNow(go);
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            operations.Clear();
            toDestroy.Clear();
            Resources.cache.Clear();
            activeScene = "";
            quitRequested = false;
            Time.Reset();
        }

        // 立即卸载当前场景并加载 Resources/Scenes/<name>.prefab
        public static void LoadScene(string name)
        {
            foreach (GameObject go in new List<GameObject>(roots))
            {
                if (!go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            GameObject scene = Resources.Load<GameObject>("Scenes/" + name);
            if (scene == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
                return;
            }
            activeScene = name;
            Prefab.InstantiateScene(scene);
        }

        // 前进一帧：异步操作、Start、Update、协程、帧末销毁
        public static void Step(float dt)
        {
            Time.Advance(dt);
            foreach (AsyncOperation op in new List<AsyncOperation>(operations))
            {
                if (op.Tick())
                {
                    operations.Remove(op);
                }
            }
            List<Behaviour> list = new List<Behaviour>(behaviours);
            foreach (Behaviour b in list)
            {
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // Only Update is sent each frame; FixedUpdate and LateUpdate, which Unity also calls,
            // never run in this stub.
            foreach (Behaviour b in list)
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
            foreach (Coroutine c in new List<Coroutine>(coroutines))
            {
                if (!c.stopped && c.Ready())
                {
                    MoveNext(c);
                }
            }
            coroutines.RemoveAll(c => c.stopped);
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void AddOperation(AsyncOperation op)
        {
            operations.Add(op);
        }

        internal static void Register(Behaviour b)
        {
            behaviours.Add(b);
        }

        // 找到最派生类上的同名无参方法，任何访问级别
        private static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (messages.TryGetValue(key, out m))
            {
                return m;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    break;
                }
            }
            messages[key] = m;
            return m;
        }

        internal static void Send(Behaviour b, string message)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m != null)
            {
                // The return value is dropped, so an IEnumerator Start never runs its body here,
                // while Unity runs an IEnumerator Start as a coroutine.
                Invoke(m, b, null);
            }
        }

        // 与 Unity 一样：脚本抛出的异常只记录，不打断其余脚本
        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void Activate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.destroyed)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.isActiveAndEnabled && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            StopCoroutines(b, null);
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        // 物体在层级中激活状态改变：唤醒/启用或禁用它和它激活的子物体
        internal static void ChangeActive(GameObject go, bool on)
        {
            foreach (Component c in new List<Component>(go.components))
            {
                if (go.activeInHierarchy != on)
                {
                    return;
                }
                if (on)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            foreach (Transform child in new List<Transform>(go.transform.children))
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy == on)
                {
                    ChangeActive(child.gameObject, on);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                // Destroying a Transform takes down its whole GameObject in this stub; Unity
                // refuses to destroy a Transform and logs an error.
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform child in new List<Transform>(go.transform.children))
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component c in new List<Component>(go.components))
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            roots.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                Deactivate(b);
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            MoveNext(c);
            return c;
        }

        // routine 为 null 时停掉该脚本的全部协程
        internal static void StopCoroutines(Behaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == owner && (routine == null || c.routine == routine))
                {
                    c.stopped = true;
                }
            }
        }

        private static void MoveNext(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                c.stopped = true;
                c.finished = true;
                return;
            }
            c.Wait(c.routine.Current);
        }
    }

    public static class Time
    {
        private static float scale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Internal in this stub, so scripts cannot read it, while Unity's Time.frameCount is
        /// public.
        /// </summary>
        internal static int frameCount;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * scale;
            time += deltaTime;
            // realtimeSinceStartup here only sums the dt handed to Step, so it pauses between
            // Steps and takes any clamp the caller applies, unlike Unity, which reads the real
            // clock.
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            scale = 1;
            deltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A sealed YieldInstruction in this stub, while Unity's WaitForSecondsRealtime derives from
    /// CustomYieldInstruction.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool stopped;
        internal bool finished;
        private object waitOn;
        private int yieldFrame;
        private float until;
        private bool realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Wait(object current)
        {
            waitOn = current;
            yieldFrame = Time.frameCount;
            WaitForSeconds seconds = current as WaitForSeconds;
            WaitForSecondsRealtime real = current as WaitForSecondsRealtime;
            realtime = real != null;
            if (seconds != null)
            {
                until = Time.time + seconds.seconds;
            }
            else if (real != null)
            {
                until = Time.realtimeSinceStartup + real.seconds;
            }
        }

        // 每帧检查一次；同一帧里刚让出的协程下一帧才继续
        internal bool Ready()
        {
            if (yieldFrame == Time.frameCount)
            {
                return false;
            }
            if (waitOn is WaitForSeconds || waitOn is WaitForSecondsRealtime)
            {
                return (realtime ? Time.realtimeSinceStartup : Time.time) >= until;
            }
            AsyncOperation op = waitOn as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            // Any other yield, such as null, a nested IEnumerator or WaitForEndOfFrame, waits
            // exactly one frame here; Unity runs a yielded IEnumerator to its end before resuming.
            Coroutine inner = waitOn as Coroutine;
            return inner == null || inner.finished || inner.stopped;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected set; }
        public bool allowSceneActivation = true;
        private readonly string sceneName;

        internal AsyncOperation()
        {
            Engine.AddOperation(this);
        }

        internal AsyncOperation(string sceneName) : this()
        {
            this.sceneName = sceneName;
        }

        // 每帧开始时调用；返回 true 表示完成
        internal virtual bool Tick()
        {
            if (!allowSceneActivation)
            {
                return false;
            }
            // The scene loads whole on the first Step after the request; Unity loads over several
            // frames and exposes progress, which this stub lacks.
            Engine.LoadScene(sceneName);
            isDone = true;
            return true;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        private readonly string path;
        private readonly Type type;
        public Object asset { get; private set; }

        internal ResourceRequest(string path, Type type)
        {
            this.path = path;
            this.type = type;
        }

        internal override bool Tick()
        {
            asset = Resources.Load(path, type);
            isDone = true;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Only name exists, as a field, in this stub; Unity's Scene exposes name as a property
        /// beside others such as buildIndex and isLoaded.
        /// </summary>
        public string name;
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return new AsyncOperation(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}
