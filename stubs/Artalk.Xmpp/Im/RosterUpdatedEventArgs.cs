// Stand-in for the Artalk.Xmpp client library (not available here): a roster change notice (the roster here stays empty).
using System;

namespace Artalk.Xmpp.Im
{
    public class RosterUpdatedEventArgs : EventArgs
    {
        internal RosterUpdatedEventArgs()
        {
        }
    }
}
