// Stand-in for the Artalk.Xmpp client library (not available here): a contact on the roster.
namespace Artalk.Xmpp.Im
{
    public class RosterItem
    {
        internal RosterItem(Jid jid)
        {
            Jid = jid;
        }

        public Jid Jid { get; }
    }
}
