using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Gardalor.Config;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Sends a typed request to the server of its ServerUrl (a POST of the serialized request, as the dispatcher
    /// reads it) and reads the answer frames (length, serialized object). An exception in the answer is the
    /// server's refusal: it is thrown; a KeepAliveEvent is skipped.
    /// </summary>
    public class ServerRequestClient : IDisposable
    {
        private readonly ServerRequest _request;
        private HttpWebResponse _response;

        public ServerRequestClient(ServerRequest request)
        {
            _request = request;
            TimeoutMs = 15000;
        }

        /// <summary>Connection and read timeout.</summary>
        public int TimeoutMs { get; set; }

        /// <summary>The answer objects as they come; the enumeration ends with the answer.</summary>
        public IEnumerable<object> ReadAnswers()
        {
            var web = (HttpWebRequest)WebRequest.Create(_request.ServerUrl);
            web.Method = "POST";
            web.Proxy = null;
            web.Timeout = TimeoutMs;
            web.ReadWriteTimeout = TimeoutMs;
            web.ContentType = "application/octet-stream";
            // The client's version, which processors with NeedSameVersion compare with the server's.
            if (_request.ClientVersion == null)
                _request.ClientVersion = ApplicationInfo.GetVersionInfo().GetFullVersion();
            var body = SerializationHelper.Serialize(_request);
            web.ContentLength = body.Length;
            using (var stream = web.GetRequestStream())
                stream.Write(body, 0, body.Length);
            _response = (HttpWebResponse)web.GetResponse();
            var input = _response.GetResponseStream();
            var header = new byte[FrameHeaderBuilder.HeaderSize];
            while (ReadExactly(input, header))
            {
                var data = new byte[FrameHeaderBuilder.ReadLength(header, 0)];
                if (!ReadExactly(input, data))
                    throw new IOException("The answer ended inside a frame");
                var answer = SerializationHelper.Deserialize(data);
                // A big answer comes as its chunk count, then the serialized answer in chunks of raw bytes.
                var large = answer as LargePayloadWrapper;
                if (large != null)
                    answer = SerializationHelper.Deserialize(ReadChunks(input, header, large.ChunksCount));
                var refusal = answer as Exception;
                if (refusal != null)
                    throw refusal;
                // What keeps a silent streamed answer alive is no answer.
                if (answer is KeepAliveEvent)
                    continue;
                yield return answer;
            }
        }

        /// <summary>The first answer object (null when the answer has none).</summary>
        public object Exec()
        {
            foreach (var answer in ReadAnswers())
                return answer;
            return null;
        }

        private static byte[] ReadChunks(Stream input, byte[] header, int count)
        {
            using (var whole = new MemoryStream())
            {
                for (int i = 0; i < count; i++)
                {
                    var chunk = ReadExactly(input, header) ? new byte[FrameHeaderBuilder.ReadLength(header, 0)] : null;
                    if (chunk == null || !ReadExactly(input, chunk))
                        throw new IOException("The answer ended inside a frame");
                    whole.Write(chunk, 0, chunk.Length);
                }
                return whole.ToArray();
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = stream.Read(buffer, read, buffer.Length - read);
                if (count <= 0)
                {
                    if (read == 0)
                        return false;
                    throw new IOException("The answer ended inside a frame");
                }
                read += count;
            }
            return true;
        }

        public void Dispose()
        {
            if (_response != null)
                _response.Close();
            _response = null;
        }
    }

    /// <summary>The statistics of a channel's streams (frame intervals, bit rates) as its server measures them.</summary>
    [Serializable]
    public class ChannelStatisticsRequest : ServerRequest
    {
        public ChannelStatisticsRequest(string serverUrl, Guid channelId, User user)
            : base(serverUrl, channelId, user == null ? null : user.GetAuthInfo())
        {
        }

        /// <summary>How long the client waits for the answer.</summary>
        public int TimeoutMs { get; set; }
    }

    /// <summary>Asks a channel's server for the channel's statistics.</summary>
    public class ChannelStatisticsApi : IDisposable
    {
        private readonly ServerRequestClient _client;

        public ChannelStatisticsApi(ChannelStatisticsRequest request)
        {
            _client = new ServerRequestClient(request) { TimeoutMs = request.TimeoutMs > 0 ? request.TimeoutMs : 15000 };
        }

        public object Exec()
        {
            return _client.Exec();
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
