// Stand-in for the Unity engine: JsonUtility for flat objects, as InfoServer is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>Fields: public or [SerializeField], not static/readonly/[NonSerialized], of string, bool, integer or
    /// enum type (enums as numbers); other fields are skipped. A null string is written empty.</summary>
    public static class JsonUtility
    {
        static readonly CultureInfo IC = CultureInfo.InvariantCulture;

        /// <summary>
        /// Only string, bool and integer or enum fields are kept here, while Unity's JsonUtility
        /// also reads and writes float and double fields, nested serializable objects, arrays and
        /// lists.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => Serial.Kept(f) && Supported(f.FieldType));
        static bool Supported(Type t)
        {
            TypeCode c = Type.GetTypeCode(t);
            return c == TypeCode.String || c == TypeCode.Boolean || c >= TypeCode.SByte && c <= TypeCode.UInt64;
        }

        public static string ToJson(object obj)
        {
            var b = new StringBuilder("{");
            foreach (var f in Fields(obj.GetType()))
            {
                if (b.Length > 1) b.Append(',');
                WriteString(b, f.Name);
                b.Append(':');
                object v = f.GetValue(obj);
                if (f.FieldType == typeof(string)) WriteString(b, (string)v ?? "");
                else if (v is bool on) b.Append(on ? "true" : "false");
                else b.Append(Convert.ToInt64(v, IC).ToString(IC));
            }
            return b.Append('}').ToString();
        }
        static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
                if (c == '"' || c == '\\') b.Append('\\').Append(c);
                else if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
                else b.Append(c);
            b.Append('"');
        }

        public static T FromJson<T>(string json)
        {
            object obj = Activator.CreateInstance(typeof(T), true);
            var fields = Fields(typeof(T)).ToDictionary(f => f.Name);
            int i = 0;
            Expect(json, ref i, '{');
            while (Next(json, ref i) != '}')
            {
                string key = Str(json, ref i);
                Expect(json, ref i, ':');
                object v = Value(json, ref i);
                if (fields.TryGetValue(key, out var f))
                    f.SetValue(obj, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, Convert.ToInt64(v, IC)) : Convert.ChangeType(v, f.FieldType, IC));
                if (Next(json, ref i) == ',') i++;
            }
            return (T)obj;
        }
        static void Fail(int i) => throw new ArgumentException("JSON parse error at " + i + ".");
        static char Next(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i >= s.Length) Fail(i);
            return s[i];
        }
        static void Expect(string s, ref int i, char c) { if (Next(s, ref i) != c) Fail(i); i++; }
        static object Value(string s, ref int i)
        {
            char c = Next(s, ref i);
            if (c == '"') return Str(s, ref i);
            foreach (var word in new[] { "true", "false" })
                if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0) { i += word.Length; return word == "true"; }
            // A number with a fraction or exponent, a null, an array or a nested object makes this
            // stub throw ArgumentException, while Unity reads fractional numbers and skips keys
            // that have no matching field.
            int st = i;
            while (i < s.Length && (s[i] == '-' || char.IsDigit(s[i]))) i++;
            if (i == st) Fail(i);
            return decimal.Parse(s.Substring(st, i - st), IC);
        }
        static string Str(string s, ref int i)
        {
            if (Next(s, ref i) != '"') Fail(i);
            var b = new StringBuilder();
            for (i++; ; i++)
            {
                if (i >= s.Length) Fail(i);
                char c = s[i];
                if (c == '"') { i++; return b.ToString(); }
                if (c == '\\' && ++i < s.Length && s[i] == 'u' && i + 4 < s.Length)
                {
                    b.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber));
                    i += 4;
                }
                else if (i < s.Length) b.Append(s[i]);
            }
        }
    }
}
