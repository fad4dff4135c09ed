using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.Util;

namespace Backend.Tests.ClientServer009
{
    /// <summary>A client of the server's streamed answers that reads only part of them, or their raw frames.</summary>
    internal static class StreamClient
    {
        /// <summary>The first count answers of a streamed request; then the client goes away.</summary>
        public static List<object> Read(string url, ServerRequest request, int count)
        {
            var answers = new List<object>();
            var web = Post(url, request);
            using (var response = web.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                while (answers.Count < count)
                    answers.Add(SerializationHelper.Deserialize(ReadFrame(stream)));
                web.Abort();
            }
            return answers;
        }

        /// <summary>Every frame of the answer, as bytes.</summary>
        public static List<byte[]> ReadRawFrames(string url, ServerRequest request)
        {
            var frames = new List<byte[]>();
            using (var response = Post(url, request).GetResponse())
            using (var stream = response.GetResponseStream())
            {
                byte[] frame;
                while ((frame = ReadFrame(stream, true)) != null)
                    frames.Add(frame);
            }
            return frames;
        }

        public static HttpStatusCode GetBytes(string url, string authorization, out byte[] body)
        {
            var web = (HttpWebRequest)WebRequest.Create(url);
            web.Headers[HttpRequestHeader.Authorization] = authorization;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)web.GetResponse();
            }
            catch (WebException e)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                body = memory.ToArray();
                return response.StatusCode;
            }
        }

        private static HttpWebRequest Post(string url, ServerRequest request)
        {
            var web = (HttpWebRequest)WebRequest.Create(url);
            web.Method = "POST";
            var body = SerializationHelper.Serialize(request);
            web.ContentLength = body.Length;
            using (var stream = web.GetRequestStream())
                stream.Write(body, 0, body.Length);
            return web;
        }

        private static byte[] ReadFrame(Stream stream, bool endAllowed = false)
        {
            var header = ReadExactly(stream, FrameHeaderBuilder.HeaderSize, endAllowed);
            return header == null ? null : ReadExactly(stream, FrameHeaderBuilder.ReadLength(header, 0), false);
        }

        private static byte[] ReadExactly(Stream stream, int count, bool endAllowed)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    if (read == 0 && endAllowed)
                        return null;
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }
    }
}
