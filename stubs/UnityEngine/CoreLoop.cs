// Stand-in for the Unity engine's player loop: messages by reflection, the frame loop (EngineLoop,
// driven by the host and the tests), Time, coroutines and their yield instructions, Invoke, Resources and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Host and tests: drive the frames the engine would run.</summary>
    public static class EngineLoop
    {
        public static float DeltaTime = 0.02f;
        internal static double time;
        internal static int building;
        internal static bool dirty;
        internal static readonly List<GameObject> gos = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Component> deferred = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<(Object o, double t)> doomed = new List<(Object, double)>();
        internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal class Inv { public MonoBehaviour mb; public string name; public double due; public float rate; public bool gone; }

        /// <summary>Tests: runs the builder like a scene load: Awake/OnEnable of what it creates come after it returns.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally
            {
                if (--building == 0)
                {
                    var list = deferred.ToArray();
                    deferred.Clear();
                    foreach (var c in list) if (!c.dead) Serial.Fill(c);
                    foreach (var c in list) if (c is MonoBehaviour m) m.deferred = false;
                    foreach (var c in list) if (c is MonoBehaviour m) Refresh(m);
                }
            }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        public static void Frame()
        {
            Time.frameCount++;
            // Every frame advances by the fixed DeltaTime scaled by timeScale, so frame length
            // never varies here, unlike Unity, which measures the real time the last frame took.
            Time.deltaTime = DeltaTime * Time.timeScale;
            time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            foreach (var b in Behaviours()) if (b.on && !b.started) { b.started = true; Send(b, "Start"); }
            Physics.Step(Time.deltaTime);
            foreach (var b in Behaviours()) if (b.on && b.started) Send(b, "Update");
            RunRoutines(false);
            foreach (var i in invokes.ToArray())
                while (!i.gone && time >= i.due - 1e-6)
                {
                    if (!i.mb) { i.gone = true; break; }
                    if (i.rate > 0) i.due += i.rate; else i.gone = true;
                    if (Method(i.mb.GetType(), i.name).m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                    else Send(i.mb, i.name);
                }
            invokes.RemoveAll(i => i.gone);
            foreach (var b in Behaviours()) if (b.on && b.started) Send(b, "LateUpdate");
            RunRoutines(true);
            var due = doomed.FindAll(d => time >= d.t - 1e-6);
            doomed.RemoveAll(d => time >= d.t - 1e-6);
            foreach (var d in due) Object.Kill(d.o);
            if (dirty) { dirty = false; gos.RemoveAll(g => g.dead); comps.RemoveAll(c => c.dead); }
            foreach (var l in loads.ToArray())
            {
                if (l.op != null && !l.op.allowSceneActivation) continue;
                loads.Remove(l);
                SceneManager.Load(l.name, l.mode);
                if (l.op != null) l.op.isDone = true;
            }
            Input.EndFrame();
        }

        /// <summary>Destroys every object (prefabs and DontDestroyOnLoad ones too) and resets time, for tests.</summary>
        public static void Reset()
        {
            foreach (var g in gos.ToArray()) if (g.transform.p == null) Object.Kill(g);
            gos.Clear(); comps.Clear(); deferred.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); loads.Clear();
            Resources.items.Clear();
            Physics.pairs.Clear();
            building = 0; time = 0;
            Time.frameCount = 0; Time.deltaTime = 0; Time.timeSinceLevelLoad = 0; Time.timeScale = 1;
            SceneManager.active = "";
        }

        static MonoBehaviour[] Behaviours()
        {
            var l = new List<MonoBehaviour>();
            foreach (var c in comps) if (c is MonoBehaviour m && !m.dying) l.Add(m);
            return l.ToArray();
        }

        internal static void Defer(Component c)
        {
            if (building == 0) return;
            deferred.Add(c);
            if (c is MonoBehaviour m) m.deferred = true;
        }

        /// <summary>Sends Awake/OnEnable/OnDisable as the behaviour's object and enabled state now call for.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.deferred || b.dying || b.go.IsAsset) return;
            if (!b.awoken && b.go.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            bool act = b.go.activeInHierarchy, on = act && b.en && b.awoken && !b.dying;
            if (on != b.on) { b.on = on; Send(b, on ? "OnEnable" : "OnDisable"); }
            if (!act) b.Stop(c => true);
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) Refresh(m);
            foreach (var k in g.transform.kids.ToArray()) RefreshTree(k.gameObject);
        }

        static readonly Dictionary<(Type, string), (MethodInfo m, bool arg)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();
        /// <summary>The method a message of that name calls: public or private, inherited too.</summary>
        internal static (MethodInfo m, bool arg) Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var r)) return r;
            for (var b = t; r.m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1) { r = (m, m.GetParameters().Length == 1); break; }
            return methods[(t, name)] = r;
        }

        internal static object Call(MonoBehaviour b, string name, object arg)
        {
            var m = Method(b.GetType(), name);
            return m.m == null ? null : Invoke(b, m.m, m.arg ? new[] { arg } : null);
        }

        /// <summary>Calls a script method like the engine does: an exception it throws is logged, not passed on.</summary>
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>Sends a message; a message that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour b, string name, object arg = null)
        {
            if (Call(b, name, arg) is IEnumerator e) StartCo(b, e, null);
        }

        internal static Coroutine StartCo(MonoBehaviour mb, IEnumerator e, string name)
        {
            if (e == null) throw new NullReferenceException("routine is null");
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { mb = mb, name = name };
            c.stack.Push(e);
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var e = c.stack.Peek();
                try
                {
                    if (!e.MoveNext())
                    {
                        c.stack.Pop();
                        c.done = c.stack.Count == 0;
                        continue;
                    }
                }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (e.Current is IEnumerator n) { c.stack.Push(n); continue; }
                c.wait = e.Current;
                c.frame = Time.frameCount;
                if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
                return;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.mb) { c.done = true; continue; }
                var w = c.wait;
                if (endOfFrame != (w is WaitForEndOfFrame)) continue;
                if (!endOfFrame && (c.frame >= Time.frameCount || w is WaitForSeconds && time < c.until - 1e-6
                    || w is Coroutine o && !o.done || w is AsyncOperation a && !a.isDone)) continue;
                Step(c);
            }
            routines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        public static float time => (float)EngineLoop.time;
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// In this stub this is just the current deltaTime, unlike Unity, which smooths it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mb;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal int frame;
        internal double until;
        internal Coroutine() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> items = new Dictionary<string, Object>();

        /// <summary>Host and tests: a new prefab (an asset: no messages, not found, kept across scenes) loadable by name.</summary>
        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name) { asset = true };
            items[name] = g;
            return g;
        }
        /// <summary>
        /// Only prefabs registered through NewPrefab are found, by their exact name, while Unity
        /// looks assets up under the project's Resources folders.
        /// </summary>
        public static Object Load(string path) => items.TryGetValue(path, out var o) && o ? o : null;
        public static T Load<T>(string path) where T : Object { var o = Load(path); return o as T ?? (o as GameObject)?.GetComponent<T>(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string n;
        public string name => n;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string active = "";

        /// <summary>Host-only: the builder that creates the scene's objects when it loads.</summary>
        public static void Register(string name, Action build) => scenes[name] = build;
        public static Scene GetActiveScene() => new Scene { n = active };
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            return Queue(sceneName, mode, op) ? op : null;
        }

        static bool Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            EngineLoop.loads.Add((name, mode, op));
            return true;
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in EngineLoop.gos.ToArray()) if (!g.dead && g.transform.p == null && !g.asset && !g.ddol) Object.Kill(g);
                active = name;
                Time.timeSinceLevelLoad = 0;
            }
            EngineLoop.Build(scenes[name]);
        }
    }
}
