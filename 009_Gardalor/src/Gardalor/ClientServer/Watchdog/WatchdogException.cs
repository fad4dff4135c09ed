/*
 * Exception type for the watchdog namespace, derived from GardalorException, with the usual
 * constructors including the protected one used when a serialized instance is read back.
 */
using System;

namespace Gardalor.ClientServer.Watchdog
{
    [System.Serializable]
    public class WatchdogException : GardalorException
    {
        public WatchdogException() { }
        public WatchdogException(string message) : base(message) { }
        public WatchdogException(string message, Exception inner) : base(message, inner) { }
        protected WatchdogException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
