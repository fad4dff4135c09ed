using System;

namespace Basic.Exceptions
{
    /// <summary>The device's archive holds nothing more to play from the asked time.</summary>
    [Serializable]
    public class EndOfArchiveException : Exception
    {
        public EndOfArchiveException(string message) : base(message)
        {
        }
    }

    /// <summary>The connection to the device broke off.</summary>
    [Serializable]
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }
    }
}
