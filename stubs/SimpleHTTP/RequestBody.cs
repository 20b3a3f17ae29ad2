// Stand-in for the SimpleHTTP library (not available here): a request body, JSON written by UnityEngine.JsonUtility.
namespace SimpleHTTP
{
    public class RequestBody
    {
        RequestBody(string text, string contentType)
        {
            Text = text;
            ContentType = contentType;
        }

        internal string Text { get; }

        internal string ContentType { get; }

        public static RequestBody From<T>(T value)
        {
            return new RequestBody(UnityEngine.JsonUtility.ToJson(value), "application/json");
        }
    }
}
