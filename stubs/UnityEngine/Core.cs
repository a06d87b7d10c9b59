// Stand-in for the Unity engine: Object (Unity null, Destroy, Instantiate, Find*), GameObject, Component,
// Behaviour and MonoBehaviour (Invoke, coroutines, print).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        internal bool dying, dead;

        public virtual string name { get; set; } = "";
        public int GetInstanceID() => id;
        public override string ToString() => dead ? "null" : name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => (object)o != null && !o.dead;
        public static bool operator ==(Object a, Object b) =>
            (object)a == null || (object)b == null ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object b ? this == b : o == null && dead;
        public override int GetHashCode() => id;

        public static void Destroy(Object obj, float t = 0) { if (obj) EngineLoop.doomed.Add((obj, EngineLoop.time + t)); }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the target's hierarchy, unlike Unity, which keeps only root
            // GameObjects and warns for a child.
            if (g) g.transform.root.gameObject.ddol = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, position, rotation, parent);

        static T Clone<T>(T orig, Vector3? pos, Quaternion? rot, Transform parent) where T : Object
        {
            if (!orig) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = orig as GameObject ?? (orig as Component)?.gameObject;
            if (src == null) { var o = (T)orig.MemberwiseClone(); o.id = ++lastId; return o; }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c) Serial.Copy(c, (Component)kv.Value, map);
            var rt = root.transform;
            if (parent != null) rt.Reparent(parent, false);
            else if (!pos.HasValue) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            foreach (var v in map.Values) if (v is Component c) { Serial.Fill(c); EngineLoop.Defer(c); }
            if (EngineLoop.building == 0) EngineLoop.RefreshTree(root);
            return orig is GameObject ? (T)(Object)root : (T)map[orig];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, active = s.active };
            if (s.transform.GetType() != typeof(Transform)) g.SetTransform((Transform)Activator.CreateInstance(s.transform.GetType(), true));
            map[s] = g;
            foreach (var c in s.comps)
                if (c is Transform) map[c] = g.transform;
                else if (!c.dead) { var n = (Component)Activator.CreateInstance(c.GetType(), true); g.Attach(n); map[c] = n; }
            foreach (var k in s.transform.kids) if (!k.dead) CloneTree(k.gameObject, map).transform.Reparent(g.transform, false);
            return g;
        }

        internal static void Kill(Object o)
        {
            if (!o || o.dying) return;
            EngineLoop.dirty = true;
            if (o is GameObject g) { g.transform.p?.kids.Remove(g.transform); KillGo(g); }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c) { Die(c); c.go.comps.Remove(c); }
            else o.dead = true;
        }

        static void KillGo(GameObject g)
        {
            g.dying = true;
            foreach (var k in g.transform.kids.ToArray()) KillGo(k.gameObject);
            foreach (var c in g.comps.ToArray()) Die(c);
            g.dead = true;
        }

        static void Die(Component c)
        {
            c.dying = true;
            if (c is MonoBehaviour m)
            {
                if (m.on) { m.on = false; EngineLoop.Send(m, "OnDisable"); }
                if (m.awoken) EngineLoop.Send(m, "OnDestroy");
            }
            c.dead = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType(typeof(T)); return a.Length > 0 ? (T)a[0] : null; }
        public static Object[] FindObjectsOfType(Type type)
        {
            var l = new List<Object>();
            foreach (var g in GameObject.Live())
            {
                if (type.IsInstanceOfType(g)) l.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
            }
            return l.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool asset, ddol, active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.gos.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components)
                if (typeof(Transform).IsAssignableFrom(t)) SetTransform((Transform)Activator.CreateInstance(t, true));
                else AddComponent(t);
        }

        internal void SetTransform(Transform t)
        {
            t.go = this;
            comps[comps.IndexOf(transform)] = t;
            transform.dead = true;
            transform = t;
            EngineLoop.comps.Add(t);
        }

        internal void Attach(Component c) { c.go = this; comps.Add(c); EngineLoop.comps.Add(c); }

        internal bool IsAsset { get { var t = transform; while (t.p != null) t = t.p; return t.gameObject.asset; } }
        internal static IEnumerable<GameObject> Live()
        {
            foreach (var g in EngineLoop.gos.ToArray()) if (!g.dead && g.activeInHierarchy && !g.IsAsset) yield return g;
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.p == null || transform.p.gameObject.activeInHierarchy);
        public void SetActive(bool value) { if (active == value) return; active = value; EngineLoop.RefreshTree(this); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Serial.Fill(c);
            EngineLoop.Defer(c);
            if (c is MonoBehaviour m) EngineLoop.Refresh(m);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t) l.Add(t); return l.ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }
        void Collect<T>(List<T> l, bool inactive)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) l.Add(t);
            foreach (var k in transform.kids) k.gameObject.Collect(l, inactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.p)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { var l = new List<GameObject>(); foreach (var g in Live()) if (g.tag == tag) l.Add(g); return l.ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject go;
        /// <summary>
        /// A destroyed component still gives its GameObject here, unlike Unity, which throws a
        /// MissingReferenceException.
        /// </summary>
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag => go.tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled { get => en; set { if (en == value) return; en = value; if (this is MonoBehaviour m) EngineLoop.Refresh(m); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on, started, deferred;

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.invokes.Add(new EngineLoop.Inv { mb = this, name = methodName, due = EngineLoop.time + time, rate = repeatRate });
        public void CancelInvoke(string methodName)
        {
            foreach (var i in EngineLoop.invokes) if (ReferenceEquals(i.mb, this) && i.name == methodName) i.gone = true;
            EngineLoop.invokes.RemoveAll(i => i.gone);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            if (EngineLoop.Method(GetType(), methodName).m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineLoop.StartCo(this, EngineLoop.Call(this, methodName, value) as IEnumerator, methodName);
        }
        public void StopCoroutine(string methodName) => Stop(c => c.name == methodName);
        public void StopAllCoroutines() => Stop(c => true);
        internal void Stop(Predicate<Coroutine> which)
        {
            foreach (var c in EngineLoop.routines) if (ReferenceEquals(c.mb, this) && which(c)) c.done = true;
        }
    }
}
