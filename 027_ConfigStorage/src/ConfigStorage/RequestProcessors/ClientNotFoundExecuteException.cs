/*
 * Signals that a client was not found during execution; it adds nothing to ExecuteException and
 * forwards every constructor argument, so a catch for ExecuteException also receives it.
 */
using System;
using System.Runtime.Serialization;

namespace ConfigStorage.RequestProcessors
{
    [Serializable]
    public class ClientNotFoundExecuteException : ExecuteException
    {
        public ClientNotFoundExecuteException(string message) : base(message)
        {
        }

        public ClientNotFoundExecuteException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ClientNotFoundExecuteException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
