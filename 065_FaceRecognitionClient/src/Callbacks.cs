/*
 * Three exception types that let callers tell connection, license and processing failures apart by
 * catch clause. FaceViewerPanelController catches the license one to flag a license error on its
 * panel. Each derives from ApplicationException and repeats the same four constructors: empty,
 * message, message with inner exception, and the protected serialization constructor.
 */
using System;

namespace FaceRecognition.Client
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    internal class FaceCommandConnectionException : ApplicationException
    {
        public FaceCommandConnectionException()
        {
        }

        public FaceCommandConnectionException(string message) : base(message)
        {
        }

        public FaceCommandConnectionException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization calls this constructor to restore a serialized instance. The
        /// [Serializable] attribute alone is not enough for an exception type that must round-trip.
        /// </summary>
        protected FaceCommandConnectionException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    // ReSharper disable once InconsistentNaming
    internal class FaceCommandLicenseException : ApplicationException
    {
        public FaceCommandLicenseException()
        {
        }

        public FaceCommandLicenseException(string message) : base(message)
        {
        }

        public FaceCommandLicenseException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FaceCommandLicenseException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    // ReSharper disable once InconsistentNaming
    internal class FaceCommandProcessingException : ApplicationException
    {
        public FaceCommandProcessingException()
        {
        }

        public FaceCommandProcessingException(string message) : base(message)
        {
        }

        public FaceCommandProcessingException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FaceCommandProcessingException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
