// Stand-in for the SimpleJSON library (not available here): a JSON object node.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONObject : JSONNode
    {
        public JSONObject()
            : base(new JsonObject())
        {
        }

        internal JSONObject(JsonObject node)
            : base(node)
        {
        }
    }
}
