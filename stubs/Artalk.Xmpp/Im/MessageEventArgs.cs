// Stand-in for the Artalk.Xmpp client library (not available here): a received message and its sender.
using System;

namespace Artalk.Xmpp.Im
{
    public class MessageEventArgs : EventArgs
    {
        internal MessageEventArgs(Jid jid, Message message)
        {
            Jid = jid;
            Message = message;
        }

        public Jid Jid { get; }

        public Message Message { get; }
    }
}
