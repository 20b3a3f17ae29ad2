// Stand-in for the Artalk.Xmpp client library (not available here): the client facade; Connect makes no network connection.
using System;
using System.Collections.Generic;
using Artalk.Xmpp.Im;

namespace Artalk.Xmpp.Client
{
    public class ArtalkXmppClient
    {
        readonly string hostname;
        readonly string username;

        public ArtalkXmppClient(string hostname, string username, string password, int port, bool tls)
        {
            this.hostname = hostname;
            this.username = username;
            Im = new XmppIm();
            Im.Refused += reason => Error?.Invoke(this, new ErrorEventArgs(reason));
            Jid = new Jid(username + "@" + hostname);
        }

        public XmppIm Im { get; }

        public Jid Jid { get; private set; }

        public event EventHandler<RosterUpdatedEventArgs> RosterUpdated;

        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// This stub only sets a flag and fixes the resource to game, ignoring password, port and
        /// tls; the library connects, authenticates and binds a resource.
        /// </summary>
        public void Connect()
        {
            Im.core.Connected = true;
            Jid = new Jid(username + "@" + hostname + "/" + "game");
        }

        public IEnumerable<RosterItem> GetRoster()
        {
            if (!Im.core.Connected)
            {
                throw new InvalidOperationException("Not connected to the XMPP server.");
            }
            return new List<RosterItem>();
        }
    }
}
