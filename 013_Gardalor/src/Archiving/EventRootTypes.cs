using System;

namespace Gardalor.Archiving
{
    /// <summary>The roots of the event tree that the unified log shows (a user group may be refused some of them).</summary>
    [Flags]
    [Serializable]
    public enum EventRootTypes
    {
        None = 0,
        ChannelEvents = 1,
        SystemEvents = 2,
        UserActions = 4
    }
}
