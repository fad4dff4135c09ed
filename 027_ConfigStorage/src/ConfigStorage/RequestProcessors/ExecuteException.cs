/*
 * Base exception for request execution failures, derived from ApplicationException; its three
 * constructors pass a message, an inner exception or serialization data straight to the base, a
 * pattern subclasses repeat.
 */
using System;
using System.Runtime.Serialization;

namespace ConfigStorage.RequestProcessors
{
    [Serializable]
    public class ExecuteException : ApplicationException
    {
        public ExecuteException(string message)
            : base(message)
        {
        }

        public ExecuteException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ExecuteException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
