// Stand-in for the SimpleJSON library (not available here): a JSON value over System.Text.Json.Nodes; a missing key or index throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>
    /// Wraps System.Text.Json nodes and builds a new wrapper on every read. It is stricter than
    /// SimpleJSON: reads and conversions that fail throw, where the library gives a placeholder
    /// node, null or zero.
    /// </summary>
    public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JSONNode(JsonNode node)
        {
            Node = node;
        }

        internal JsonNode Node { get; }

        internal static JSONNode Wrap(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                return new JSONObject(obj);
            }
            if (node is JsonArray array)
            {
                return new JSONArray(array);
            }
            return new JSONValue(node);
        }

        public JSONNode this[string key]
        {
            get
            {
                if (Node is JsonObject obj && obj.TryGetPropertyValue(key, out JsonNode child))
                {
                    return Wrap(child);
                }
                // SimpleJSON returns a placeholder node here instead. That node reads as null or
                // zero, and it creates the key once something is assigned to it.
                throw new KeyNotFoundException("JSON key not found: " + key);
            }
            set
            {
                if (!(Node is JsonObject obj))
                {
                    // SimpleJSON ignores a key set on a node that is not an object; this stub
                    // throws.
                    throw new InvalidOperationException("JSON value is not an object, cannot set key: " + key);
                }
                obj[key] = Detach(value);
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (Node is JsonArray array && index >= 0 && index < array.Count)
                {
                    return Wrap(array[index]);
                }
                if (Node is JsonObject obj && index >= 0 && index < obj.Count)
                {
                    return Wrap(obj.GetAt(index).Value);
                }
                throw new ArgumentOutOfRangeException(nameof(index), "JSON index not found: " + index);
            }
        }

        public int Count
        {
            get
            {
                if (Node is JsonArray array)
                {
                    return array.Count;
                }
                if (Node is JsonObject obj)
                {
                    return obj.Count;
                }
                return 0;
            }
        }

        public IEnumerable<JSONNode> Values
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> item in this)
                {
                    yield return item.Value;
                }
            }
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (Node is JsonArray array)
            {
                foreach (JsonNode child in new List<JsonNode>(array))
                {
                    yield return new KeyValuePair<string, JSONNode>(string.Empty, Wrap(child));
                }
            }
            else if (Node is JsonObject obj)
            {
                foreach (KeyValuePair<string, JsonNode> child in new List<KeyValuePair<string, JsonNode>>(obj))
                {
                    yield return new KeyValuePair<string, JSONNode>(child.Key, Wrap(child.Value));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return Node == null ? "null" : Node.ToJsonString();
        }

        static JsonNode Detach(JSONNode value)
        {
            if (value is null || value.Node == null)
            {
                return null;
            }
            // A node that already has a parent is deep-copied, so later edits to it do not show
            // here, whereas SimpleJSON stores the same node in both places.
            return value.Node.Parent == null ? value.Node : value.Node.DeepClone();
        }

        string AsText()
        {
            if (Node == null)
            {
                return null;
            }
            if (Node is JsonValue value && value.GetValueKind() == JsonValueKind.String)
            {
                return value.GetValue<string>();
            }
            return Node.ToJsonString();
        }

        double AsDouble()
        {
            if (Node is JsonValue value)
            {
                switch (value.GetValueKind())
                {
                    case JsonValueKind.Number:
                        return double.Parse(value.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    case JsonValueKind.String:
                        return double.Parse(value.GetValue<string>().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    case JsonValueKind.True:
                        return 1;
                    case JsonValueKind.False:
                        return 0;
                }
            }
            // SimpleJSON returns 0 for a value that does not parse as a number; this stub throws,
            // as does the double.Parse above on bad text.
            throw new FormatException("JSON value is not a number: " + ToString());
        }

        long AsLong()
        {
            if (Node is JsonValue value)
            {
                string text = value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>().Trim() : value.ToJsonString();
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long result))
                {
                    return result;
                }
            }
            return checked((long)AsDouble());
        }

        bool AsBool()
        {
            if (Node is JsonValue value)
            {
                switch (value.GetValueKind())
                {
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.String:
                        return bool.Parse(value.GetValue<string>().Trim());
                }
            }
            return AsDouble() != 0;
        }

        public static implicit operator string(JSONNode node)
        {
            return node is null ? null : node.AsText();
        }

        public static implicit operator int(JSONNode node)
        {
            // The checked cast throws on overflow, where SimpleJSON casts the double without a
            // check.
            return checked((int)node.AsLong());
        }

        public static implicit operator long(JSONNode node)
        {
            return node.AsLong();
        }

        public static implicit operator float(JSONNode node)
        {
            return (float)node.AsDouble();
        }

        public static implicit operator bool(JSONNode node)
        {
            return node.AsBool();
        }

        public static implicit operator JSONNode(string value)
        {
            return new JSONValue(value == null ? null : JsonValue.Create(value));
        }

        public static implicit operator JSONNode(int value)
        {
            return new JSONValue(JsonValue.Create(value));
        }

        public static implicit operator JSONNode(long value)
        {
            return new JSONValue(JsonValue.Create(value));
        }

        public static implicit operator JSONNode(float value)
        {
            return new JSONValue(JsonValue.Create(value));
        }
    }
}
