// Stand-in for the Artalk.Xmpp client library (not available here): an error reported by the client.
using System;

namespace Artalk.Xmpp.Im
{
    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; }
    }
}
