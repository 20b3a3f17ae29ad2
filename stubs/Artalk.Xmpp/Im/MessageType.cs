// Stand-in for the Artalk.Xmpp client library (not available here): kinds of message stanza.
namespace Artalk.Xmpp.Im
{
    public enum MessageType
    {
        Normal,
        Chat,
        Groupchat
    }
}
