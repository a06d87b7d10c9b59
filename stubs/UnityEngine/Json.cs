// Stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields, like Unity's serializer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>Fields: public or [SerializeField], not static/readonly/[NonSerialized]; values: primitives, string,
    /// enums (as ints), [Serializable] classes and structs, the engine's math structs, arrays and List&lt;T&gt; of
    /// those. Dictionaries and object references are skipped; null strings/arrays/classes are written empty.</summary>
    public static class JsonUtility
    {
        static readonly CultureInfo IC = CultureInfo.InvariantCulture;

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var b = new StringBuilder();
            WriteObject(b, obj);
            return b.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object obj = Activator.CreateInstance(type, true);
            return Fill(obj, Parse(json));
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => Serial.Kept(f) && Supported(f.FieldType));
        }
        static bool Composite(Type t) => !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.IsGenericType
            && (t.IsSerializable || t.IsValueType && t.Namespace == "UnityEngine");
        static bool Supported(Type t, bool inList = false)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || Composite(t)) return true;
            var e = Serial.Elem(t);
            return !inList && e != null && Supported(e, true);
        }

        static void WriteObject(StringBuilder b, object o)
        {
            b.Append('{');
            bool first = true;
            foreach (var f in Fields(o.GetType()))
            {
                if (!first) b.Append(',');
                first = false;
                WriteString(b, f.Name);
                b.Append(':');
                WriteValue(b, f.GetValue(o), f.FieldType);
            }
            b.Append('}');
        }
        static void WriteValue(StringBuilder b, object v, Type t)
        {
            if (t == typeof(string)) WriteString(b, (string)v ?? "");
            else if (t == typeof(bool)) b.Append((bool)v ? "true" : "false");
            else if (t == typeof(char)) b.Append((int)(char)v);
            else if (t.IsEnum) b.Append(Convert.ToInt64(v, IC).ToString(IC));
            else if (t == typeof(float)) b.Append(((float)v).ToString("R", IC));
            else if (t == typeof(double)) b.Append(((double)v).ToString("R", IC));
            else if (t.IsPrimitive) b.Append(Convert.ToString(v, IC));
            else if (Serial.Elem(t) is Type e)
            {
                b.Append('[');
                int n = 0;
                if (v != null) foreach (var item in (IEnumerable)v)
                    {
                        if (n++ > 0) b.Append(',');
                        WriteValue(b, item, e);
                    }
                b.Append(']');
            }
            else WriteObject(b, v ?? Activator.CreateInstance(t, true));
        }
        static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default: if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4")); else b.Append(c); break;
                }
            b.Append('"');
        }

        // Reading: parse into Dictionary / List / string / Num / bool / null, then assign by field type.
        sealed class Num { public string Text; }
        static object Fill(object o, object json)
        {
            if (!(json is Dictionary<string, object> d)) throw new ArgumentException("JSON must represent an object type.");
            foreach (var f in Fields(o.GetType()))
                if (d.TryGetValue(f.Name, out var v)) f.SetValue(o, ToValue(v, f.FieldType, f.GetValue(o)));
            return o;
        }
        static object ToValue(object v, Type t, object old)
        {
            if (t == typeof(string)) return v as string ?? (v is Num n0 ? n0.Text : null);
            if (t == typeof(bool)) return v is bool bo ? bo : v is Num nb && nb.Text != "0";
            if (t.IsPrimitive || t.IsEnum)
            {
                if (!(v is Num n)) return Activator.CreateInstance(t);
                Type u = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                object x = u == typeof(float) || u == typeof(double) || n.Text.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0
                    ? System.Convert.ChangeType(double.Parse(n.Text, IC), u == typeof(float) || u == typeof(double) ? u : typeof(double), IC)
                    : (object)decimal.Parse(n.Text, IC);
                x = System.Convert.ChangeType(x, u == typeof(char) ? typeof(ushort) : u, IC);
                if (u == typeof(char)) x = (char)(ushort)x;
                return t.IsEnum ? Enum.ToObject(t, x) : x;
            }
            if (Serial.Elem(t) is Type e)
            {
                var items = (v as List<object> ?? new List<object>()).Select(i => ToValue(i, e, null)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            return v is Dictionary<string, object> ? Fill(old ?? Activator.CreateInstance(t, true), v) : old;
        }

        static object Parse(string s)
        {
            int i = 0;
            object r = Value(s, ref i);
            Ws(s, ref i);
            if (i != s.Length) Fail(i);
            return r;
        }
        static void Fail(int i) => throw new ArgumentException("JSON parse error at " + i + ".");
        static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
        static void Expect(string s, ref int i, char c) { Ws(s, ref i); if (i >= s.Length || s[i] != c) Fail(i); i++; }
        static object Value(string s, ref int i)
        {
            Ws(s, ref i);
            if (i >= s.Length) Fail(i);
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++; Ws(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return d; }
                do { Ws(s, ref i); if (i >= s.Length || s[i] != '"') Fail(i); string k = Str(s, ref i); Expect(s, ref i, ':'); d[k] = Value(s, ref i); Ws(s, ref i); }
                while (i < s.Length && s[i] == ',' && ++i > 0);
                Expect(s, ref i, '}');
                return d;
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++; Ws(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return l; }
                do { l.Add(Value(s, ref i)); Ws(s, ref i); } while (i < s.Length && s[i] == ',' && ++i > 0);
                Expect(s, ref i, ']');
                return l;
            }
            if (c == '"') return Str(s, ref i);
            foreach (var word in new[] { "true", "false", "null" })
                if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0) { i += word.Length; return word == "null" ? null : (object)(word == "true"); }
            int st = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            if (i == st) Fail(i);
            return new Num { Text = s.Substring(st, i - st) };
        }
        static string Str(string s, ref int i)
        {
            var b = new StringBuilder();
            for (i++; ; i++)
            {
                if (i >= s.Length) Fail(i);
                char c = s[i];
                if (c == '"') { i++; return b.ToString(); }
                if (c != '\\') { b.Append(c); continue; }
                if (++i >= s.Length) Fail(i);
                c = s[i];
                switch (c)
                {
                    case 'n': b.Append('\n'); break;
                    case 'r': b.Append('\r'); break;
                    case 't': b.Append('\t'); break;
                    case 'b': b.Append('\b'); break;
                    case 'f': b.Append('\f'); break;
                    case 'u': if (i + 4 >= s.Length) Fail(i); b.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: b.Append(c); break;
                }
            }
        }
    }
}
