/*
 * Signals that an edited configuration failed the integrity check; its message carries the
 * collected error descriptions, returned by the configure handler with status 400.
 */
using System;
using System.Runtime.Serialization;

namespace ConfigStorage.Rest.Exceptions
{
    [Serializable]
    internal class RestConfigurationBrokenException : Exception
    {
        public RestConfigurationBrokenException(string message) : base(message)
        {
        }
        protected RestConfigurationBrokenException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
