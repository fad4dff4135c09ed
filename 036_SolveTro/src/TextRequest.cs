/*
 * Downloads a URL's body as text asynchronously and lets the caller wait for it. GetStringAsync
 * starts the request and returns a wait handle at once. RespCallback opens the response, and
 * ReadCallBack reads 51200-byte chunks and decodes them as UTF-8 into RequestData. At end of
 * stream, the text is appended to the caller's StringBuilder and the handle is set. If any stage
 * throws, the error is logged and the handle stays unset.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace SolveTro
{
    public class TextRequest
    {
        /// <summary>
        /// 50 × 1024 bytes, sizing both the read buffer and the char array each chunk is decoded
        /// into.
        /// </summary>
        private const int BufferSize = 51200;

        private class RequestState
        {
            // This class stores the State of the request.
            public readonly StringBuilder RequestData;
            public readonly byte[] BufferRead;
            public WebRequest Request;
            public Stream ResponseStream;
            /// <summary>
            /// Caller's StringBuilder; the body is appended to it, and nothing is returned when it
            /// is null.
            /// </summary>
            public StringBuilder Output;

            // Create Decoder for appropriate enconding type.
            public readonly System.Text.Decoder StreamDecode = System.Text.Encoding.UTF8.GetDecoder();

            /// <summary>
            /// Set once, when the read chain reaches end of stream.
            /// </summary>
            public ManualResetEvent WaitHandle = new ManualResetEvent(false);

            public RequestState()
            {
                BufferRead = new byte[BufferSize];
                RequestData = new StringBuilder(String.Empty);
                Request = null;
                ResponseStream = null;
            }
        }

        /// <summary>
        /// Each call creates its own RequestState and wait handle, so separate downloads share no
        /// buffers.
        /// </summary>
        public static WaitHandle GetStringAsync(string uri, StringBuilder str, Object state)
        {
            var rs = new RequestState();
            rs.Output = str;
            try
            {
                WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);
                WebRequest.RegisterPrefix("http:", System.Net.Browser.WebRequestCreator.ClientHttp);
                var serverUri = new Uri(uri);

                // Create a new webrequest to the mentioned URL.
                var httpWebRequest = (HttpWebRequest) (WebRequest.Create(serverUri));
                rs.Request = httpWebRequest;
                if (httpWebRequest != null)
                    httpWebRequest.BeginGetResponse(RespCallback, rs);
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
            // Returned before any response arrives; the caller learns of completion only through
            // this handle.
            return rs.WaitHandle;
        }


        /// <summary>
        /// Finishes the response and starts the first read; an error here, such as a failed HTTP
        /// status, is logged and the handle is not set.
        /// </summary>
        private static void RespCallback(IAsyncResult ar)
        {
            var rs = (RequestState) (ar.AsyncState);
            try
            {
                var request = rs.Request;

                var response = request.EndGetResponse(ar);
                Stream responseStream = response.GetResponseStream();
                rs.ResponseStream = responseStream;

                if (responseStream != null)
                    responseStream.BeginRead(rs.BufferRead, 0, BufferSize, ReadCallBack, rs);
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }


        /// <summary>
        /// Decodes each chunk with the stateful decoder, which holds back a multi-byte character
        /// split across two reads until the next chunk, appends it, and starts the next read; a
        /// zero-byte read ends the download.
        /// </summary>
        private static void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                var rs = (RequestState) (asyncResult.AsyncState);
                Stream responseStream = rs.ResponseStream;

                // Read rs.BufferRead to verify that it contains data.
                int bytesRead = responseStream.EndRead(asyncResult);

                if (bytesRead > 0)
                {
                    Char[] rgchar = new Char[BufferSize];

                    int charCount = 0;
                    if (rs.StreamDecode != null)
                        charCount = rs.StreamDecode.GetChars(rs.BufferRead, 0, bytesRead, rgchar, 0);
                    rs.RequestData.Append(rgchar, 0, charCount);

                    if (rs.BufferRead != null)
                        responseStream.BeginRead(rs.BufferRead, 0, BufferSize, ReadCallBack, rs);
                }
                else
                {
                    responseStream.Close();
                    if (rs.RequestData.Length > 0)
                    {
                        string resp = rs.RequestData.ToString();
                        // Appends rather than replaces, so any text already in the caller's
                        // builder stays in front of the body.
                        if (rs.Output != null)
                            rs.Output.Append(resp);
                    }
                    // Set even for an empty body, so waiters wake with nothing appended.
                    rs.WaitHandle.Set();
                }
            }
            catch (Exception ex)
            {         
                SLogger.LogException(ex);
                Console.WriteLine(ex);
            }
        }

    }
}
