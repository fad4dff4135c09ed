using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.Rtsp.Exceptions
{
    /// <summary>A request that the RTSP server cannot parse or serve; the session ends on it.</summary>
    [Serializable]
    public class RtspException : Exception
    {
        public RtspException() { }

        public RtspException(string message) : base(message) { }

        public RtspException(string message, Exception inner) : base(message, inner) { }

        protected RtspException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>Wrong or missing credentials: answered with 401.</summary>
    [Serializable]
    public class RtspAuthorizationException : RtspException
    {
        public RtspAuthorizationException(string message) : base(message) { }

        protected RtspAuthorizationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A well-formed request that asks for something unsupported: answered with 400.</summary>
    [Serializable]
    public class RtspBadRequestException : RtspException
    {
        public RtspBadRequestException(string message) : base(message) { }

        protected RtspBadRequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A part of the RTSP server was used after it was disposed.</summary>
    [Serializable]
    public class RtspDisposedException : RtspException
    {
        public RtspDisposedException() { }

        public RtspDisposedException(string message) : base(message) { }

        protected RtspDisposedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>A network read or write of the RTSP server timed out.</summary>
    [Serializable]
    public class RtspTimeoutException : RtspException
    {
        public RtspTimeoutException(string message) : base(message) { }

        protected RtspTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
