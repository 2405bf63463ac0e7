// Stand-in for Unity's player loop: the host steps frames through World.Step; this calls the
// scripts' messages in Unity's order (Awake/OnEnable, Start, Update, coroutines and invokes,
// LateUpdate, end-of-frame destroys). Plain code, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the game's frames for the host. Each Step advances Time, calls Start on queued scripts
    /// that are enabled and active, steps physics, then calls Update, due invokes, resumes
    /// coroutines and calls LateUpdate, and last carries out due destroys and asks SceneManager to
    /// load any pending scene. Scripts enter this loop through Wake, which calls Awake once and
    /// queues the script for Start. Messages are found by name through reflection and cached per
    /// type. Coroutines are stacks of enumerators, so a yielded enumerator runs nested, and
    /// WaitForSeconds or a yielded coroutine parks one in waits and pendingOn until it is due. The
    /// loop's lists are static and shared by the whole program, and Reset clears them.
    /// </summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int startFrame;
    }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class World
    {
        class Invocation { public MonoBehaviour target; public string method; public float at; }

        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool BuildingAsset;
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Coroutine, float> waits = new Dictionary<Coroutine, float>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Finds a method of a script by name (private ones too), as Unity's messages do.</summary>
        internal static MethodInfo Method(Type t, string name, int args)
        {
            if (methods.TryGetValue((t, name + args), out MethodInfo m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args)
                    ?? k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length > args && x.GetParameters().Skip(args).All(p => p.IsOptional));
            return methods[(t, name + args)] = m;
        }

        /// <summary>Calls a script's message if it has one; exceptions are logged, as Unity does, and the loop goes on.</summary>
        public static object Call(MonoBehaviour mb, string name, object[] args = null)
        {
            MethodInfo m = Method(mb.GetType(), name, args?.Length ?? 0);
            if (m == null && args != null && args.Length > 0) m = Method(mb.GetType(), name, 0);
            if (m == null) return null;
            object[] a = m.GetParameters().Select((p, i) => args != null && i < args.Length ? args[i] : p.DefaultValue).ToArray();
            try { return m.Invoke(mb, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Wake(Component c)
        {
            if (c is ParticleSystem ps && ps.playOnAwake) ps.Play();
            if (c is AudioSource a && a.playOnAwake && a.clip != null && a.enabled) a.Play();
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                toStart.Add(mb);
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                if (!ActiveBelow(t, go.transform)) continue;
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (nowActive) Wake(c);
                    else if (c is MonoBehaviour mb && mb.awoken && mb.enabled) { Call(mb, "OnDisable"); StopCoroutines(mb, x => true); }
                }
            }
        }

        static bool ActiveBelow(Transform t, Transform top) => t == top || t.gameObject.activeSelf && ActiveBelow(t.parent, top);

        /// <summary>Wakes every component of a tree that has just come into the world (a copy or a scene's objects).</summary>
        public static void WakeTree(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (Transform t in root.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (Component c in t.gameObject.components.ToList()) Wake(c);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) =>
            invokes.Add(new Invocation { target = mb, method = method, at = Time.time + time });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.target == (object)mb && (method == null || i.method == method));

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            Coroutine c = new Coroutine { owner = mb, method = method, startFrame = Time.frameCount };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)mb && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }
        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; c.stack.Clear(); }
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                // Only WaitForSeconds and unfinished coroutines are waited on here. Any other
                // yield resumes next frame, an AsyncOperation among them, whether or not it is
                // done. Unity instead holds the coroutine until the operation finishes.
                if (y is WaitForSeconds w) waits[c] = Time.time + w.seconds;
                else if (y is Coroutine other && !other.done) { waits[c] = float.NaN; pendingOn[c] = other; }
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }
        static readonly Dictionary<Coroutine, Coroutine> pendingOn = new Dictionary<Coroutine, Coroutine>();

        static bool Alive(MonoBehaviour mb) => mb && mb.gameObject.activeInHierarchy;

        internal static void Destroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    GameObject g = t.gameObject;
                    bool wasActive = g.activeInHierarchy;
                    foreach (Component c in g.components.ToList()) Remove(c, wasActive);
                    g.destroyed = true;
                    Objects.Remove(g);
                }
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c && !(c is Transform)) { Remove(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
        }
        static void Remove(Component c, bool wasActive)
        {
            if (c is MonoBehaviour mb)
            {
                if (wasActive && mb.awoken && mb.enabled && !c.gameObject.isAsset) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                CancelInvoke(mb, null);
                StopCoroutines(mb, x => true);
            }
            c.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> Running() =>
            Objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>();

        /// <summary>One frame of the game, dt seconds of real time long.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();

            // Start before the first physics step and Update; Start may create more objects, whose Start also runs now.
            for (int guard = 0, n = 1; guard < 10 && n > 0; guard++)
            {
                n = 0;
                foreach (MonoBehaviour mb in toStart.ToList())
                {
                    if (!mb) { toStart.Remove(mb); continue; }
                    if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    toStart.Remove(mb);
                    mb.started = true;
                    n++;
                    Call(mb, "Start");
                }
            }
            Physics.Step(Time.deltaTime);
            // As in Unity, a script enabled during this Update pass gets its first Update next frame.
            foreach (MonoBehaviour mb in Running().Where(mb => mb.enabled).ToList())
                if (mb && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "Update");

            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).OrderBy(i => i.at).ToList())
            {
                if (!invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (i.target) Call(i.target, i.method);
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !coroutines.Contains(c) || c.startFrame == Time.frameCount) continue;
                if (!Alive(c.owner)) { coroutines.Remove(c); c.done = true; continue; }
                if (waits.TryGetValue(c, out float until))
                {
                    if (float.IsNaN(until)) { if (!pendingOn[c].done) continue; pendingOn.Remove(c); }
                    else if (Time.time < until) continue;
                    waits.Remove(c);
                }
                Advance(c);
            }
            foreach (MonoBehaviour mb in Running().ToList())
                if (mb && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "LateUpdate");

            Renderer.UpdateVisibility();

            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList()) { destroys.Remove(d); if (d.obj) DestroyNow(d.obj); }
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Ends every object not kept by DontDestroyOnLoad (a scene load).</summary>
        internal static void ClearScene()
        {
            foreach (GameObject g in Objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(g);
            destroys.RemoveAll(d => !d.obj);
        }

        /// <summary>Forgets everything: a new start of the player (tests use it between cases).</summary>
        public static void Reset()
        {
            foreach (GameObject g in Objects.ToList()) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            Objects.Clear(); toStart.Clear(); invokes.Clear(); coroutines.Clear(); waits.Clear(); destroys.Clear(); pendingOn.Clear();
            Time.Reset(); Input.Reset(); Physics.Reset(); Application.Reset(); Renderer.Reset();
            SceneManagement.SceneManager.Reset(); PlayerPrefs.Reload();
        }

        internal static void QuitApplication()
        {
            foreach (MonoBehaviour mb in Running().ToList()) Call(mb, "OnApplicationQuit");
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            // deltaTime is dt times timeScale with no upper limit, unlike Unity, which caps it at
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale; time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0; timeScale = 1; frameCount = 0; }
    }
}
