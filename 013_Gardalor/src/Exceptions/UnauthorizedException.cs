/*
 * Serializable ApplicationException subtype with the usual constructors; the protected
 * serialization constructor lets serialized instances be rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Exceptions
{
    [Serializable]
    public class UnauthorizedException : ApplicationException
    {
        public UnauthorizedException() { }

        public UnauthorizedException(string message) : base(message) { }

        public UnauthorizedException(string message, Exception inner) : base(message, inner) { }

        protected UnauthorizedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
