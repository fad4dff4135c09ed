/*
 * Declares an exception type derived from ApplicationException with the usual constructors. The
 * protected SerializationInfo constructor lets a serialized instance be rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace FaceRecognition
{
    [Serializable]
    public class FaceException : ApplicationException
    {
        public FaceException() { }
        public FaceException(string message) : base(message) { }
        public FaceException(string message, Exception inner) : base(message, inner) { }

        protected FaceException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
