/*
 * ReceiveData throws this when a response stream yields no bytes at all; AddFilesList catches it,
 * logs the file as unavailable and moves on to the next file without stopping the worker.
 */
using System;
using System.Runtime.Serialization;

namespace Basic.Device.Storage.SD
{
    [Serializable]
    internal class FileUnavailableException : FileDownloaderException
    {
        public FileUnavailableException()
        {
        }

        public FileUnavailableException(string message) : base(message)
        {
        }

        public FileUnavailableException(string message, Exception ex) : base(message, ex)
        {
        }

        protected FileUnavailableException(SerializationInfo info, StreamingContext contex)
            : base(info, contex)
        {
        }
    }
}
