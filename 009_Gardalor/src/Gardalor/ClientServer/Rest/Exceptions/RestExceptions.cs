/*
 * Exceptions through which resources and the router report failures; ApiRequestProcessor maps
 * RestForbiddenException to 403, RestNotFoundException to 404, and RestParsingException and
 * RestUnknownException to 400 with their message in the body. Each has the protected constructor
 * that deserialization of a [Serializable] exception uses.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.Rest.Exceptions
{
    [Serializable]
    public class RestForbiddenException : Exception
    {
        public RestForbiddenException()
        {
        }

        protected RestForbiddenException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class RestNotFoundException : Exception
    {
        public RestNotFoundException()
        {
        }

        protected RestNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class RestParsingException : Exception
    {
        public RestParsingException(string message) : base(message)
        {
        }

        protected RestParsingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class RestUnknownException : Exception
    {
        /// <summary>
        /// The message is echoed to the client in the 400 body.
        /// </summary>
        public RestUnknownException(string msg) : base(msg)
        {
        }

        protected RestUnknownException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
