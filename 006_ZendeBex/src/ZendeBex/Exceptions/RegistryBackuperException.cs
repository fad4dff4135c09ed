/*
 * Exception type for registry backup errors, with the usual message and inner-exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace ZendeBex.Exceptions
{
    [Serializable]
    internal class RegistryBackuperException : Exception
    {
        public RegistryBackuperException()
        {
        }

        public RegistryBackuperException(string message) : base(message)
        {
        }

        public RegistryBackuperException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The protected serialization constructor lets the runtime rebuild a serialized instance.
        /// </summary>
        protected RegistryBackuperException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
