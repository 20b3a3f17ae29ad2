// Stand-in for the Artalk.Xmpp client library (not available here): a presence stanza.
using System.Globalization;
using System.Xml;

namespace Artalk.Xmpp.Core
{
    public class Presence
    {
        public Presence(Jid to, Jid from, string id, CultureInfo language, params XmlElement[] data)
        {
            To = to;
            From = from;
        }

        internal Jid To { get; }

        internal Jid From { get; }
    }
}
