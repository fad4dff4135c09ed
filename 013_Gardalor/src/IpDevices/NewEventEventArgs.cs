/*
 * Event arguments carrying one device event typed as a plain object, stored without checks.
 */
using System;

namespace Gardalor.IpDevices
{
    public class NewEventEventArgs : EventArgs
    {
        public readonly object Event;

        public NewEventEventArgs(object @event)
        {
            Event = @event;
        }
    }
}
