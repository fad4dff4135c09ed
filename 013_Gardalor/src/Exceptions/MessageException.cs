using System;

namespace Gardalor
{
    /// <summary>An error whose message is meant for the user.</summary>
    [Serializable]
    public class MessageException : GardalorException
    {
        public MessageException(string message) : base(message) { }

        public MessageException(string message, Exception innerException) : base(message, innerException) { }
    }
}
