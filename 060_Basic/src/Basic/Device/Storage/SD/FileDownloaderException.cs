/*
 * Base exception for the file-download path: TryGetNext throws it when the worker thread has
 * failed, and FileUnavailableException derives from it. The serialization constructor keeps it
 * usable with the Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace Basic.Device.Storage.SD
{
    [Serializable]
    public class FileDownloaderException : ApplicationException
    {
        public FileDownloaderException()
        {
        }

        public FileDownloaderException(string message) : base(message)
        {
        }

        public FileDownloaderException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FileDownloaderException(
            SerializationInfo info, 
            StreamingContext context) : base(info, context)
        {
        }
    }
}
