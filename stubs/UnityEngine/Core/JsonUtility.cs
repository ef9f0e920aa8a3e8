// Stands in for UnityEngine.JsonUtility: Unity's serialization rules over JSON text.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions RELAXED_ESCAPING = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteRecord(sb, obj, prettyPrint ? 0 : -1);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            JsonElement root;
            try { root = JsonDocument.Parse(json).RootElement; }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (root.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return Read(root, type);
        }

        static void Break(StringBuilder sb, int indent)
        {
            if (indent >= 0) sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteRecord(StringBuilder sb, object obj, int indent)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Serialization.Fields(obj.GetType()))
            {
                // Fields that refer to a UnityEngine.Object are left out here; Unity writes them
                // as an instance ID.
                if (typeof(Object).IsAssignableFrom(Serialization.Element(f.FieldType) ?? f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                Break(sb, indent < 0 ? -1 : indent + 1);
                sb.Append(JsonSerializer.Serialize(f.Name, RELAXED_ESCAPING)).Append(indent < 0 ? ":" : ": ");
                WriteValue(sb, f.GetValue(obj), f.FieldType, indent < 0 ? -1 : indent + 1);
            }
            if (!first) Break(sb, indent);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type type, int indent)
        {
            Type element = Serialization.Element(type);
            if (type == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? "", RELAXED_ESCAPING));
            else if (type == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (type == typeof(float) || type == typeof(double))
            {
                string s = v is float f ? f.ToString("R", CultureInfo.InvariantCulture) : ((double)v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s);
            }
            else if (type.IsEnum) sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (element != null)
            {
                sb.Append('[');
                int i = 0;
                foreach (object item in (IEnumerable)v ?? new object[0])
                {
                    if (i++ > 0) sb.Append(',');
                    Break(sb, indent < 0 ? -1 : indent + 1);
                    WriteValue(sb, item, element, indent < 0 ? -1 : indent + 1);
                }
                if (i > 0) Break(sb, indent);
                sb.Append(']');
            }
            else WriteRecord(sb, v ?? Serialization.Create(type), indent);
        }

        static object Read(JsonElement e, Type type)
        {
            object obj = Serialization.Create(type);
            foreach (FieldInfo f in Serialization.Fields(type))
                if (e.TryGetProperty(f.Name, out JsonElement v))
                    try { f.SetValue(obj, Value(v, f.FieldType)); }
                    catch (Exception x) when (x is InvalidOperationException || x is FormatException || x is InvalidCastException || x is SkipException) { }
            return obj;
        }

        sealed class SkipException : Exception { }

        static object Value(JsonElement v, Type type)
        {
            Type element = Serialization.Element(type);
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type == typeof(float)) return (float)v.GetDouble();
            if (type == typeof(double)) return v.GetDouble();
            if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(v.GetDecimal(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(element ?? type)) throw new SkipException();
            if (element == null) return v.ValueKind == JsonValueKind.Object ? Read(v, type) : throw new SkipException();
            if (v.ValueKind != JsonValueKind.Array) throw new SkipException();
            var items = new ArrayList();
            foreach (JsonElement item in v.EnumerateArray()) items.Add(Value(item, element));
            if (type.IsArray) return items.ToArray(element);
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in items) list.Add(item);
            return list;
        }
    }
}
