using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    /// <summary>The configuration could not be got from (or given to) its provider.</summary>
    [Serializable]
    public class ConfigProviderException : GardalorException
    {
        public ConfigProviderException(string message)
            : base(message)
        {
        }

        public ConfigProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ConfigProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
