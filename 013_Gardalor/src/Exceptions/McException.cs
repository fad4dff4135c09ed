using System;

namespace Gardalor
{
    /// <summary>An error of a client operation that wraps its cause (e.g. a failed push of an update package).</summary>
    [Serializable]
    public class McException : GardalorException
    {
        public McException(string message) : base(message) { }

        public McException(string message, Exception innerException) : base(message, innerException) { }
    }
}
