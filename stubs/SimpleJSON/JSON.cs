// Stand-in for the SimpleJSON library (not available here): parses JSON text into a JSONNode.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            JsonNode node = JsonNode.Parse(text, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            return JSONNode.Wrap(node);
        }
    }
}
