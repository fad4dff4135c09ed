/*
 * Exception type for updater errors, with the usual message and inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace ZendeBex.Exceptions
{
    [Serializable]
    internal class CasUpdaterException : Exception
    {
        public CasUpdaterException()
        {
        }

        public CasUpdaterException(string message) : base(message)
        {
        }

        public CasUpdaterException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The protected serialization constructor lets the runtime rebuild a serialized instance.
        /// </summary>
        protected CasUpdaterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
