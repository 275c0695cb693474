// Stand-in for Unity's JsonUtility (public and [SerializeField] fields) and ColorUtility: a headless version for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // FromJson here builds any type through its public or private constructor, including
            // types derived from UnityEngine.Object. Unity's JsonUtility.FromJson throws an
            // ArgumentException for MonoBehaviour and ScriptableObject types and points to
            // FromJsonOverwrite instead.
            object target = Activator.CreateInstance(type, true);
            using (JsonDocument doc = JsonDocument.Parse(json, _options))
            {
                target = ReadInto(target, type, doc.RootElement);
            }
            return target;
        }

        private static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        /// <summary>Fields Unity serializes: public or [SerializeField], not static, not [NonSerialized], base types included.</summary>
        internal static List<FieldInfo> SerializedFields(Type type, Type stopAt)
        {
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    list.Add(f);
                }
            }
            return list;
        }

        private static bool IsSerializableValue(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            (t.IsArray && t.GetArrayRank() == 1) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ||
            t.IsDefined(typeof(SerializableAttribute), false);

        private static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in SerializedFields(obj.GetType(), typeof(Object)))
            {
                if (!IsSerializableValue(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (!first) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        private static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', depth * 4);
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(sb, (string)value ?? "");
                return;
            }
            if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
                return;
            }
            if (type.IsEnum)
            {
                sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(float))
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(double))
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                sb.Append("{\"instanceID\":").Append(value is Object o && o ? o.GetInstanceID() : 0).Append('}');
                return;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (value is IList list)
                {
                    foreach (object item in list)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, element, pretty, depth + 1);
                    }
                }
                if (!first) NewLine(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            if (value == null) value = Activator.CreateInstance(type, true);
            WriteObject(sb, value, pretty, depth);
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        private static object ReadInto(object target, Type type, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: the root must be an object.");
            foreach (FieldInfo f in SerializedFields(type, typeof(Object)))
            {
                if (!IsSerializableValue(f.FieldType)) continue;
                if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
                object current = f.GetValue(target);
                if (ReadValue(v, f.FieldType, current, out object result)) f.SetValue(target, result);
            }
            return target;
        }

        private static bool ReadValue(JsonElement v, Type type, object current, out object result)
        {
            result = null;
            try
            {
                if (type == typeof(string))
                {
                    if (v.ValueKind == JsonValueKind.String) result = v.GetString();
                    else if (v.ValueKind == JsonValueKind.Null) result = null;
                    else result = v.GetRawText();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) result = v.GetBoolean();
                    else if (v.ValueKind == JsonValueKind.Number) result = v.GetDouble() != 0;
                    else return false;
                    return true;
                }
                if (type.IsEnum)
                {
                    if (v.ValueKind == JsonValueKind.Number) result = Enum.ToObject(type, v.GetInt64());
                    else if (v.ValueKind == JsonValueKind.String) result = Enum.Parse(type, v.GetString(), true);
                    else return false;
                    return true;
                }
                if (type.IsPrimitive)
                {
                    if (v.ValueKind == JsonValueKind.Number) result = Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
                    else if (v.ValueKind == JsonValueKind.String) result = Convert.ChangeType(double.Parse(v.GetString(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                    else return false;
                    if (type == typeof(long) || type == typeof(ulong) || type == typeof(int)) result = ReadInteger(v, type) ?? result;
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type)) return false;
                if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (v.ValueKind != JsonValueKind.Array) return false;
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = new List<object>();
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        if (ReadValue(item, element, null, out object r)) items.Add(r);
                        else items.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                    }
                    if (type.IsArray)
                    {
                        Array arr = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                        result = arr;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (object item in items) list.Add(item);
                        result = list;
                    }
                    return true;
                }
                if (v.ValueKind != JsonValueKind.Object) return false;
                object obj = current ?? Activator.CreateInstance(type, true);
                result = ReadInto(obj, type, v);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }

        private static object ReadInteger(JsonElement v, Type type)
        {
            if (v.ValueKind != JsonValueKind.Number) return null;
            if (type == typeof(int) && v.TryGetInt32(out int i)) return i;
            if (type == typeof(long) && v.TryGetInt64(out long l)) return l;
            if (type == typeof(ulong) && v.TryGetUInt64(out ulong u)) return u;
            return null;
        }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.black;
            // This stub accepts only strings that start with '#', so a name such as "red" returns
            // false. Unity's ColorUtility.TryParseHtmlString also accepts a set of named colors
            // without the '#'.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            foreach (char c in hex)
            {
                if (!Uri.IsHexDigit(c)) return false;
            }
            byte Nibble(int i) => (byte)(Convert.ToInt32(hex.Substring(i, 1), 16) * 17);
            byte Byte(int i) => Convert.ToByte(hex.Substring(i, 2), 16);
            switch (hex.Length)
            {
                case 3: color = new Color32(Nibble(0), Nibble(1), Nibble(2), 255); return true;
                case 4: color = new Color32(Nibble(0), Nibble(1), Nibble(2), Nibble(3)); return true;
                case 6: color = new Color32(Byte(0), Byte(2), Byte(4), 255); return true;
                case 8: color = new Color32(Byte(0), Byte(2), Byte(4), Byte(6)); return true;
                default: return false;
            }
        }
    }
}
