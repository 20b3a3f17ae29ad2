// Stand-in for the SimpleJSON library (not available here): a JSON array node.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        public JSONArray()
            : base(new JsonArray())
        {
        }

        internal JSONArray(JsonArray node)
            : base(node)
        {
        }
    }
}
