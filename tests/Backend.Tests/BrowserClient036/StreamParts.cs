using System;
using System.IO;
using System.Text;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>Builds the multipart body of the server's /data answer, part by part.</summary>
    internal class StreamParts
    {
        private readonly MemoryStream _bytes = new MemoryStream();

        public StreamParts Part(string contentType, byte[] data, Guid queryId, DateTime? binaryTime = null,
                                string textTime = null, string lengthHeader = "Content-Length")
        {
            var head = new StringBuilder("--myboundary\r\n");
            head.Append("Content-Type: " + contentType + "\r\n");
            if (textTime != null)
                head.Append("Timestamp: " + textTime + "\r\n");
            head.Append(lengthHeader + ": " + data.Length + "\r\n");
            head.Append("QueryId: " + queryId + "\r\n");
            if (binaryTime != null)
                head.Append("BinaryTimestamp: " + binaryTime.Value.ToBinary() + "\r\n");
            head.Append("\r\n");
            Write(Encoding.ASCII.GetBytes(head.ToString()));
            Write(data);
            Write(Encoding.ASCII.GetBytes("\r\n"));
            return this;
        }

        public StreamParts Raw(byte[] data)
        {
            Write(data);
            return this;
        }

        public byte[] ToArray()
        {
            return _bytes.ToArray();
        }

        private void Write(byte[] data)
        {
            _bytes.Write(data, 0, data.Length);
        }

        public static byte[] Jpeg(int size, byte seed)
        {
            var data = new byte[size];
            for (var i = 0; i < size; i++)
                data[i] = (byte)(seed + i * 7);
            data[0] = 0xFF;
            data[1] = 0xD8;
            data[size - 2] = 0xFF;
            data[size - 1] = 0xD9;
            return data;
        }
    }

    /// <summary>A stream that hands out at most a few bytes per read, as a slow network does.</summary>
    internal class TrickleStream : MemoryStream
    {
        private readonly int _chunk;

        public TrickleStream(byte[] data, int chunk) : base(data)
        {
            _chunk = chunk;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return base.Read(buffer, offset, Math.Min(count, _chunk));
        }
    }
}
