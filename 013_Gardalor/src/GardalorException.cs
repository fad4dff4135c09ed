using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    /// <summary>Base of the program's own exceptions; serializable, so that a server can send it to a client.</summary>
    [Serializable]
    public class GardalorException : Exception
    {
        public GardalorException()
        {
        }

        public GardalorException(string message)
            : base(message)
        {
        }

        public GardalorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected GardalorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
