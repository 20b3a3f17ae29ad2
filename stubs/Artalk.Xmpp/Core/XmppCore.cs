// Stand-in for the Artalk.Xmpp client library (not available here): the stanza layer; no network, a presence to room/nick joins that room locally.
using System;
using System.Collections.Generic;

namespace Artalk.Xmpp.Core
{
    public class XmppCore
    {
        readonly Dictionary<string, string> joinedRooms = new Dictionary<string, string>();

        internal XmppCore()
        {
        }

        internal bool Connected { get; set; }

        public void SendPresence(Presence presence)
        {
            if (!Connected)
            {
                throw new InvalidOperationException("Not connected to the XMPP server.");
            }
            if (presence.To != null && !string.IsNullOrEmpty(presence.To.Resource))
            {
                joinedRooms[presence.To.Bare] = presence.To.Resource;
            }
        }

        internal string NickInRoom(Jid room)
        {
            if (room == null)
            {
                return null;
            }
            return joinedRooms.TryGetValue(room.Bare, out string nick) ? nick : null;
        }
    }
}
