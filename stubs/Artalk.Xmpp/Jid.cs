// Stand-in for the Artalk.Xmpp client library (not available here): an XMPP address, node@domain/resource.
namespace Artalk.Xmpp
{
    public class Jid
    {
        readonly string text;

        public Jid(string jid)
        {
            // This stub turns null into empty text; the library rejects null or empty input.
            text = jid ?? string.Empty;
        }

        internal string Bare
        {
            get
            {
                int slash = text.IndexOf('/');
                return slash < 0 ? text : text.Substring(0, slash);
            }
        }

        internal string Resource
        {
            get
            {
                int slash = text.IndexOf('/');
                return slash < 0 ? null : text.Substring(slash + 1);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
