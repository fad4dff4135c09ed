/*
 * Base for parsers that pull a stream into a growable byte buffer and then cut packets out of it.
 * The buffer holds received bytes in [0, dataSize); currentPos marks where a subclass's unread
 * data starts, and tailSize is kept equal to dataSize - currentPos. UpdateBuffer grows the buffer
 * when needed and does one blocking Read. CheckAndResize grows the buffer by the requested portion
 * until it fits and throws once it passes 20 MB. GetNextData returns null here and is meant to be
 * overridden.
 */
using System;
using System.IO;
using System.Threading;

namespace SolveTro
{
    /// <summary>
    /// класс парсит поток, читая его в буфер, а потом режет его на пакеты.
    /// </summary>
    public class GeneralParser
    {
        protected const int MaxBuffSize = 20*1024*1024;
        protected const int maxRead = 50*1024;
        protected                  Stream              stream;
        protected byte[]              buffer       ;
        protected                  int                 MinReceivedBytes;
        protected                  int                 dataSize     ;
        protected                  int                 tailSize     ;
        protected                  int                 currentPos   ;

        protected long fullCount;

        /// <summary>
        /// Starting capacity of 256 KB; buffSize always tracks the current buffer length as it
        /// grows.
        /// </summary>
        protected int buffSize = 256*1024;

        public GeneralParser(Stream stream)
        {
            this.stream = stream;
            buffer = new byte[buffSize];
            currentPos = 0;
            dataSize = 0;
            tailSize = 0;
        }

        readonly ManualResetEvent _readEvent = new ManualResetEvent(false);

        /// <summary>
        /// Continues an asynchronous read chain: grows the buffer if needed, ends the read, extends
        /// dataSize and starts the next read into the free space; a zero-byte read closes the
        /// stream and ends the chain.
        /// </summary>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            // Requests the smaller of maxRead and the current free space, so when less than
            // maxRead is free no growth happens.
            CheckAndResize(maxRead < buffSize - dataSize ? maxRead : buffSize - dataSize);
            if (!stream.CanRead)
                return;
            int read = stream.EndRead(asyncResult);

            if (read <= 0)
            {
                stream.Close();
                return;
            }

            dataSize += read;
            tailSize = dataSize - currentPos;

            stream.BeginRead(buffer, dataSize, maxRead < buffSize - dataSize ? maxRead : buffSize - dataSize, ReadCallBack, null);

        }

        private void CallBack(IAsyncResult asyncResult)
        {
            _readEvent.Set();
        }

        /// <summary>
        /// Reads up to portion bytes at dataSize; Read may return fewer, and returns 0 at end of
        /// stream. fullCount sums every byte read over the parser's life.
        /// </summary>
        public int UpdateBuffer(int portion)
        {
            CheckAndResize(portion);
            int read = 0;
            //читаем до конца портиона
            var tick = Environment.TickCount;
            read = stream.Read(buffer, dataSize, portion);    

            dataSize += read;
            tailSize = dataSize - currentPos;

            fullCount += read;
            return read;
        }

        public void CheckAndResize(int portion)
        {
            // Example: buffSize 256 KB, dataSize 250 KB, portion 50 KB leaves 6 KB free, so the
            // buffer grows once to 306 KB. The limit is checked before growing, so the buffer can
            // end up one portion past MaxBuffSize.
            while (buffSize - dataSize < portion)
            {
                if (buffSize > MaxBuffSize)
                    throw new IOException("Буффер кадров достиг " + buffSize + " б (камера шлёт неверные данные)");

                Array.Resize(ref buffer, buffSize + portion);
                buffSize += portion;

            }
        }

        /// <summary>
        /// Same growth rule for a caller-supplied buffer; the buffer and its size are updated
        /// through the ref parameters.
        /// </summary>
        public void CheckAndResize(ref byte[] buff, ref int _buffSize, int _dataSize, int portion)
        {
            while (_buffSize - _dataSize < portion)
            {
                if (_buffSize > MaxBuffSize)
                    throw new IOException("Буффер кадров достиг " + _buffSize + " б (камера шлёт неверные данные)");

                Array.Resize(ref buff, _buffSize + portion);
                _buffSize += portion;

            }
        }

        public virtual byte[] GetNextData()
        {
            return null;
        }
    }



}
