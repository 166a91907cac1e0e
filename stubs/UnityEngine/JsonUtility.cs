// Stand-in for UnityEngine's JsonUtility: JSON of an object's public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Writes as Unity does: enums as numbers, null strings as "", nested objects and lists inline.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(writer, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Any type is built here, including one derived from Object; Unity's FromJson does not
        /// support types derived from Object, such as MonoBehaviour or ScriptableObject.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using JsonDocument doc = JsonDocument.Parse(json);
            return ReadValue(doc.RootElement, type);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type)
        {
            if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float)) w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                    foreach (object item in (IList)value) WriteValue(w, item, element);
                w.WriteEndArray();
            }
            else WriteObject(w, value ?? Activator.CreateInstance(type));
        }

        private static object ReadValue(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.Null ? null : e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, element));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object obj = Activator.CreateInstance(type);
            if (e.ValueKind != JsonValueKind.Object) return obj;
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(obj, ReadValue(v, f.FieldType));
            }
            return obj;
        }
    }
}
