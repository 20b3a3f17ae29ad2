// Stand-in for the SimpleJSON library (not available here): a string, number, boolean or null node.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    internal sealed class JSONValue : JSONNode
    {
        internal JSONValue(JsonNode node)
            : base(node)
        {
        }
    }
}
