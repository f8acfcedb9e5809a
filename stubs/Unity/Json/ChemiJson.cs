// Stand-in for the ChemiJson library the game uses: a JSON text is read into a tree of named
// values (objects, arrays, strings, numbers, booleans) and such a tree is written back out as JSON
// text (the request bodies sent to the server). Parsing and writing are handed to System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ChemiJson
{
    // One value of the tree. Name is its key inside an object (null for an array element or the
    // root). GetValue() gives the value: a string, a double, a bool, null for a JSON null, or the
    // collection itself for an object or array. ToString() gives the value as JSON text.
    public abstract class JsonObject
    {
        public string Name { get; set; }

        protected JsonObject(string name)
        {
            Name = name;
        }

        public string GetName()
        {
            return Name;
        }

        public abstract object GetValue();

        internal abstract void WriteValue(Utf8JsonWriter writer);

        public override string ToString()
        {
            JsonWriterOptions options = new JsonWriterOptions();
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteValue(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    // A JSON string. A JSON null is read as a JsonStringValue whose value is null.
    public class JsonStringValue : JsonObject
    {
        private string m_strValue;

        public JsonStringValue(string name, string value) : base(name)
        {
            m_strValue = value;
        }

        public override object GetValue()
        {
            return m_strValue;
        }

        internal override void WriteValue(Utf8JsonWriter writer)
        {
            if (m_strValue == null)
                writer.WriteNullValue();
            else
                writer.WriteStringValue(m_strValue);
        }
    }

    // A JSON number, held as a double: GetValue().ToString() of a whole number is "5", which the
    // callers hand to int.Parse.
    public class JsonNumericValue : JsonObject
    {
        private double m_dValue;

        public JsonNumericValue(string name, double value) : base(name)
        {
            m_dValue = value;
        }

        public override object GetValue()
        {
            return m_dValue;
        }

        internal override void WriteValue(Utf8JsonWriter writer)
        {
            writer.WriteNumberValue(m_dValue);
        }
    }

    // A JSON true or false; GetValue().ToString() is "True" or "False", read back by bool.Parse.
    public class JsonBooleanValue : JsonObject
    {
        private bool m_isValue;

        public JsonBooleanValue(string name, bool value) : base(name)
        {
            m_isValue = value;
        }

        public override object GetValue()
        {
            return m_isValue;
        }

        internal override void WriteValue(Utf8JsonWriter writer)
        {
            writer.WriteBooleanValue(m_isValue);
        }
    }

    // The members an object and an array share: their values in order.
    public abstract class JsonCollection : JsonObject
    {
        protected List<JsonObject> m_lValues = new List<JsonObject>();

        protected JsonCollection(string name) : base(name)
        {
        }

        public int Count
        {
            get { return m_lValues.Count; }
        }

        public JsonObject this[int index]
        {
            get { return m_lValues[index]; }
        }

        public void Add(JsonObject value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            m_lValues.Add(value);
        }

        public override object GetValue()
        {
            return this;
        }
    }

    // A JSON object: its members by name (a missing name gives null) or by position.
    public class JsonObjectCollection : JsonCollection
    {
        public JsonObjectCollection() : base(null)
        {
        }

        public JsonObject this[string name]
        {
            get
            {
                for (int i = 0; i < m_lValues.Count; i++)
                {
                    if (m_lValues[i].Name == name)
                        return m_lValues[i];
                }
                return null;
            }
        }

        internal override void WriteValue(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            for (int i = 0; i < m_lValues.Count; i++)
            {
                if (m_lValues[i].Name == null)
                    throw new InvalidOperationException("A member of a JSON object has no name.");
                writer.WritePropertyName(m_lValues[i].Name);
                m_lValues[i].WriteValue(writer);
            }
            writer.WriteEndObject();
        }
    }

    // A JSON array: its elements by position.
    public class JsonArrayCollection : JsonCollection
    {
        public JsonArrayCollection() : base(null)
        {
        }

        internal override void WriteValue(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            for (int i = 0; i < m_lValues.Count; i++)
                m_lValues[i].WriteValue(writer);
            writer.WriteEndArray();
        }
    }

    // Reads a JSON text: an object gives a JsonObjectCollection, an array a JsonArrayCollection.
    public class JsonTextParser
    {
        public JsonObject Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return Read(null, document.RootElement);
            }
        }

        private static JsonObject Read(string name, JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    {
                        JsonObjectCollection collection = new JsonObjectCollection();
                        collection.Name = name;
                        foreach (JsonProperty property in element.EnumerateObject())
                            collection.Add(Read(property.Name, property.Value));
                        return collection;
                    }
                case JsonValueKind.Array:
                    {
                        JsonArrayCollection collection = new JsonArrayCollection();
                        collection.Name = name;
                        foreach (JsonElement item in element.EnumerateArray())
                            collection.Add(Read(null, item));
                        return collection;
                    }
                case JsonValueKind.String:
                    return new JsonStringValue(name, element.GetString());
                case JsonValueKind.Number:
                    return new JsonNumericValue(name, element.GetDouble());
                case JsonValueKind.True:
                    return new JsonBooleanValue(name, true);
                case JsonValueKind.False:
                    return new JsonBooleanValue(name, false);
                default:
                    return new JsonStringValue(name, null);
            }
        }
    }
}
