using System;
using System.IO;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Writes an answer to the client's stream in pieces. A write that fails (the client went away) returns
    /// false, and every later write returns false too, so a sending loop stops on the first failure.
    /// </summary>
    public class ChunkedWriter : IDisposable
    {
        private readonly Stream _stream;
        private readonly int _sendBufferSize;
        private bool _failed;

        /// <param name="stream">The client's stream.</param>
        /// <param name="bufferedBlocks">How many 64 KiB blocks one write may hold.</param>
        /// <param name="timeoutMs">Write timeout, 0 for the stream's own.</param>
        public ChunkedWriter(Stream stream, int bufferedBlocks, int timeoutMs)
        {
            _stream = stream;
            _sendBufferSize = Math.Max(1, bufferedBlocks) * 65536;
            if (timeoutMs > 0 && stream.CanTimeout)
                stream.WriteTimeout = timeoutMs;
        }

        public bool Write(byte[] buffer, int offset, int count, bool flush)
        {
            if (_failed)
                return false;
            try
            {
                _stream.Write(buffer, offset, count);
                if (flush)
                    _stream.Flush();
                return true;
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException || e is System.Net.HttpListenerException))
                    throw;
                _failed = true;
                return false;
            }
        }

        public long GetSendBufferSize()
        {
            return _sendBufferSize;
        }

        public void Dispose()
        {
            if (_failed)
                return;
            try
            {
                _stream.Flush();
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
