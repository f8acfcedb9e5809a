// Stand-in for MiniJSON (namespace MiniJSON, class Json) and the global MiniJson class the game
// uses: JSON text to and from plain objects (Dictionary<string, object>, List<object>, string,
// long, double, bool, null). Parsing and writing are handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // An object gives a Dictionary<string, object>, an array a List<object>, a whole number a
        // long, any other number a double. Null or text that is not JSON gives null.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    {
                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                        foreach (JsonProperty property in element.EnumerateObject())
                            dictionary[property.Name] = Read(property.Value);
                        return dictionary;
                    }
                case JsonValueKind.Array:
                    {
                        List<object> list = new List<object>();
                        foreach (JsonElement item in element.EnumerateArray())
                            list.Add(Read(item));
                        return list;
                    }
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    {
                        long value;
                        if (element.TryGetInt64(out value))
                            return value;
                        return element.GetDouble();
                    }
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        // Dictionaries become objects (keys by ToString), other lists and sequences arrays,
        // numbers numbers, bools and null themselves; anything else is written as the string of
        // its ToString() (an enum by its name).
        public static string Serialize(object obj)
        {
            JsonWriterOptions options = new JsonWriterOptions();
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
                writer.WriteNullValue();
            else if (value is string)
                writer.WriteStringValue((string)value);
            else if (value is bool)
                writer.WriteBooleanValue((bool)value);
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                    Write(writer, item);
                writer.WriteEndArray();
            }
            else if (value is char)
                writer.WriteStringValue(value.ToString());
            else if (value is int || value is long || value is short || value is sbyte)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else if (value is uint || value is ulong || value is ushort || value is byte)
                writer.WriteNumberValue(Convert.ToUInt64(value));
            else if (value is float)
                writer.WriteNumberValue((float)value);
            else if (value is double)
                writer.WriteNumberValue((double)value);
            else if (value is decimal)
                writer.WriteNumberValue((decimal)value);
            else
                writer.WriteStringValue(value.ToString());
        }
    }
}

// The game's other name for the same serializer (TutorialManager calls MiniJson.Serialize
// without importing a namespace).
public static class MiniJson
{
    public static string Serialize(object obj)
    {
        return MiniJSON.Json.Serialize(obj);
    }
}
