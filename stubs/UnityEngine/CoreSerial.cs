// Stand-in for the Unity engine's serializer: which fields a component keeps (public or [SerializeField]),
// their deep copy on Instantiate, and the empty arrays/lists/objects a scene gives null fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Serialized fields of t and its bases, up to the engine's own component classes.</summary>
        static FieldInfo[] Fields(Type t)
        {
            if (fields.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour)
                && b != typeof(MonoBehaviour) && b != typeof(Transform); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Kept(f) && Can(f.FieldType)) l.Add(f);
            return fields[t] = l.ToArray();
        }

        /// <summary>A field Unity's serializer keeps: public or [SerializeField], not readonly nor [NonSerialized].</summary>
        internal static bool Kept(FieldInfo f) => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        static bool Can(Type t) => t.IsArray ? t.GetArrayRank() == 1 && Leaf(Elem(t)) : IsList(t) ? Leaf(Elem(t)) : Leaf(t);
        static bool Leaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsValueType && t.Namespace == "UnityEngine" || Plain(t);
        /// <summary>A [Serializable] class or struct of the game's own.</summary>
        static bool Plain(Type t) => t.IsSerializable && !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsAbstract && !t.IsGenericType
            && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System") && t.Namespace != "UnityEngine";

        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);

        internal static void Copy(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Transform st) { var dt = (Transform)d; dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls; }
            if (s is Behaviour sb) ((Behaviour)d).en = sb.en;
            foreach (var f in Fields(s.GetType())) f.SetValue(d, Dup(f.GetValue(s), map));
        }

        static object Dup(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var t = v.GetType();
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Dup(a.GetValue(i), map), i);
                return r;
            }
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Dup(x, map));
                return l;
            }
            if (!Plain(t)) return v;
            var c = New(t);
            foreach (var f in Fields(t)) f.SetValue(c, Dup(f.GetValue(v), map));
            return c;
        }

        /// <summary>Gives null array, list and [Serializable] class fields empty values, like a loaded scene.</summary>
        internal static void Fill(object o, int depth = 0)
        {
            // Nested filling stops past depth 7, a shallower cut-off than the depth of 10 that
            // Unity's serializer allows.
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType) continue;
                var v = f.GetValue(o);
                // Null string fields stay null here, while Unity's serializer gives them an empty
                // string.
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(Elem(t), 0);
                    else if (IsList(t) || Plain(t)) v = New(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (Plain(t)) Fill(v, depth + 1);
                else if (v is IList l && Elem(t) is Type e && Plain(e) && !e.IsValueType)
                    for (int i = 0; i < l.Count; i++) { if (l[i] == null) l[i] = New(e); Fill(l[i], depth + 1); }
            }
        }
    }
}
