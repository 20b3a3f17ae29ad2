// Stand-in for the Artalk.Xmpp client library (not available here): a message stanza.
namespace Artalk.Xmpp.Im
{
    public class Message
    {
        public Message(Jid to, string body)
        {
            To = to;
            Body = body;
        }

        internal Jid To { get; }

        internal Jid From { get; set; }

        public MessageType Type { get; set; }

        public string Thread { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }
    }
}
