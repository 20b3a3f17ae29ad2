// Stand-in for the SimpleHTTP library (not available here): the status and body of an HTTP answer.
namespace SimpleHTTP
{
    public class Response
    {
        readonly long status;
        readonly string body;

        internal Response(long status, string body)
        {
            this.status = status;
            this.body = body;
        }

        public long Status()
        {
            return status;
        }

        public string Body()
        {
            return body;
        }
    }
}
