/*
 * Exception carrying an UnpackUpdatingError code that describes why unpacking an update failed.
 * Callers read the code rather than the message.
 */
namespace Configurator.ServerUpdate
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class UpdateUnpackException : ApplicationException
    {
        /// <summary>
        /// The message is empty; the error is carried only by the code.
        /// </summary>
        public UpdateUnpackException(UnpackUpdatingError unpackUpdatingError)
            : base(string.Empty)
        {
            UnpackUpdatingError = unpackUpdatingError;
        }

        /// <summary>
        /// Leaves UnpackUpdatingError at the enum's default value.
        /// </summary>
        public UpdateUnpackException()
        {
        }

        /// <summary>
        /// Wrapped failures are tagged UnknownError.
        /// </summary>
        public UpdateUnpackException(string message, Exception inner)
            : base(message, inner)
        {
            UnpackUpdatingError = UnpackUpdatingError.UnknownError;
        }

        protected UpdateUnpackException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {   
        }

        public UnpackUpdatingError UnpackUpdatingError { get; private set; }
    }

}
