using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace Tampering.Common
{
    /// <summary>
    /// Shown over the live video while tampering is seen; the message is the event's Comment.
    /// </summary>
    [Serializable]
    [Guid("8DE39F40-AE33-43CE-AC4B-9F41B273CB47")]
    public class TamperingOnScreenEvent : RawEvent
    {
        public TamperingOnScreenEvent(string message)
        {
            Comment = message;
        }
    }

    /// <summary>
    /// The alarm: tampering of the given kinds was found; the message is the event's Comment.
    /// </summary>
    [Serializable]
    [Guid("4D9BBC44-E055-46CA-82EB-A3F137EB5AC1")]
    public class TamperingAlertEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, false)]
        public TamperingType Types;

        public TamperingAlertEvent(string message, TamperingType types)
        {
            Comment = message;
            Types = types;
        }
    }

    /// <summary>
    /// Tampering is no longer seen: the on-screen message is taken away.
    /// </summary>
    [Serializable]
    [Guid("034D033C-B3DB-4F74-9EC7-A732B791A90B")]
    public class TamperingNoAlertEvent : RawEvent
    {
        public TamperingNoAlertEvent(string message)
        {
            Comment = message;
        }
    }
}
