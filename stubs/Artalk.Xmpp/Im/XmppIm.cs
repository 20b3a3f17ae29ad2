// Stand-in for the Artalk.Xmpp client library (not available here): the instant-messaging layer; a group-chat message to a joined room comes back from room/nick; any other room refuses it with an error.
using System;
using Artalk.Xmpp.Core;

namespace Artalk.Xmpp.Im
{
    public class XmppIm
    {
        internal XmppIm()
        {
            core = new XmppCore();
        }

        public XmppCore core { get; }

        public event EventHandler<MessageEventArgs> Message;

        internal event Action<string> Refused;

        public void SendMessage(Message message)
        {
            if (!core.Connected)
            {
                throw new InvalidOperationException("Not connected to the XMPP server.");
            }
            if (message.Type != MessageType.Groupchat)
            {
                return;
            }
            string nick = core.NickInRoom(message.To);
            if (nick == null)
            {
                Refused?.Invoke("not-acceptable: only occupants may send messages to " + message.To);
                return;
            }
            Jid from = new Jid(message.To.Bare + "/" + nick);
            Message echo = new Message(from, message.Body)
            {
                From = from,
                Type = MessageType.Groupchat,
                Thread = message.Thread,
                Subject = message.Subject
            };
            Message?.Invoke(this, new MessageEventArgs(from, echo));
        }
    }
}
