// Stand-in for the SimpleHTTP library (not available here): an HTTP request description (GET unless Post was called).
using System.Collections.Generic;

namespace SimpleHTTP
{
    public class Request
    {
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public Request(string url)
        {
            Url = url;
        }

        internal string Url { get; }

        internal RequestBody Body { get; private set; }

        internal IReadOnlyList<KeyValuePair<string, string>> Headers
        {
            get { return headers; }
        }

        public Request AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public Request Post(RequestBody body)
        {
            Body = body;
            return this;
        }
    }
}
