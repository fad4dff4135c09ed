/*
 * Fetches the archive fragments of one channel for a time range over HTTP without blocking the
 * caller. GetArchiveFragmentsAsync builds the query URL and starts the request. RespCallback opens
 * the response stream, and ReadCallBack reads it chunk by chunk into the per-request RequestState.
 * At end of stream, ProcessResp deserializes the collected text and raises the caller's handler.
 * All working data travels in the RequestState passed as the async state, so concurrent requests
 * keep separate buffers, and an exception in any stage is logged and ends the chain without
 * calling the handler.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SolveTro
{
    public class ArchiveFragmentsRequest
    {
        /// <summary>
        /// Sizes both the byte buffer each read fills and the char array each chunk is decoded
        /// into.
        /// </summary>
        private const int BufferSize = 50 * 1024;

        /// <summary>
        /// Carries one request's buffers, decoder, stream and result handler from one callback to
        /// the next.
        /// </summary>
        private class RequestState
        {
            // This class stores the State of the request.
            public readonly StringBuilder RequestData;
            public readonly byte[] BufferRead;
            public WebRequest Request;
            public Stream ResponseStream;
            /// <summary>
            /// Handler raised only after the whole body is read and parsed into a FragmentsList.
            /// </summary>
            public GotArchiveFragmentsEventHandler GotArchiveFragmentsEvent;

            // Create Decoder for appropriate enconding type.
            public readonly Decoder StreamDecode = Encoding.UTF8.GetDecoder();

            public RequestState()
            {
                BufferRead = new byte[BufferSize];
                RequestData = new StringBuilder(String.Empty);
                Request = null;
                ResponseStream = null;
            }
        }

        public static void GetArchiveFragmentsAsync(string serverUri, string username, string password, Guid channelId, DateTime fromTime, DateTime toTime, GotArchiveFragmentsEventHandler gotArchiveFragmentsHandler)
        {
            try
            {
                // Makes WebRequest.Create use the ClientHttp creator for http addresses; the
                // registration runs on every call.
                WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);
                WebRequest.RegisterPrefix("http:", System.Net.Browser.WebRequestCreator.ClientHttp);
                // Login and password are URI-escaped, with null treated as empty; both times are
                // written as day.month.year, 24-hour time without a leading zero on the hour, and
                // milliseconds, and are inserted as formatted.
                string uri = string.Format("{0}/archivefragments?login={1}&password={2}&channelid={3}&fromtime={4}&totime={5}", 
                    serverUri, Uri.EscapeDataString(username ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), channelId, fromTime.ToString("dd.MM.yyyy H:mm:ss.fff"), toTime.ToString("dd.MM.yyyy H:mm:ss.fff"));


                var serverUriObj = new Uri(uri);

                // Create a new webrequest to the mentioned URL.
                var httpWebRequest = (HttpWebRequest)(WebRequest.Create(serverUriObj));
                // The state object is handed to BeginGetResponse and comes back in RespCallback as
                // AsyncState.
                var rs = new RequestState() { Request = httpWebRequest, GotArchiveFragmentsEvent = gotArchiveFragmentsHandler};
                if (httpWebRequest != null)
                    httpWebRequest.BeginGetResponse(RespCallback, rs);
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Finishes the response, keeps its stream in the state, and starts the first read into the
        /// state's buffer; errors from EndGetResponse, such as a failed HTTP status, are logged
        /// here and nothing further happens.
        /// </summary>
        private static void RespCallback(IAsyncResult ar)
        {
            var rs = (RequestState)(ar.AsyncState);
            try
            {
                WebRequest request = rs.Request;


                WebResponse response = request.EndGetResponse(ar);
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
        /// Each completed read is decoded with the state's stateful UTF-8 decoder, which holds back
        /// a multi-byte character split across two chunks until the next call, then appended to
        /// RequestData before the next read starts. A read of zero bytes marks end of stream.
        /// </summary>
        private static void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                var rs = (RequestState)(asyncResult.AsyncState);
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
                    // An empty body closes the stream without parsing, so the handler is not
                    // called.
                    if (rs.RequestData.Length > 0)
                    {
                        string resp = rs.RequestData.ToString();
                        ProcessResp(rs);
                    }
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Skips any text before the first "&lt;ArchiveFragmentsList" (found ignoring case) and
        /// deserializes from there. If that tag is absent, the reader's root is not accepted, or
        /// the result is not a FragmentsList, it returns without raising the handler.
        /// </summary>
        private static void ProcessResp(RequestState rs)
        {
            var body = rs.RequestData.ToString();
            // The last argument is the default namespace; the response's root element has to be in
            // that namespace for CanDeserialize to accept it.
            var serializer = new XmlSerializer(typeof (FragmentsList), null, null, null, "http://www.videovendor.example");

            int startOfXml = body.IndexOf("<ArchiveFragmentsList", StringComparison.OrdinalIgnoreCase);
            if (startOfXml < 0)
            {
                return;
            }

            string xmlPart = body.Substring(startOfXml);

            XmlReader xmlReader = XmlReader.Create(new StringReader(xmlPart));

            if (serializer.CanDeserialize(xmlReader))
            {
                var rec = serializer.Deserialize(xmlReader);


                var frList = rec as FragmentsList;
                if (frList == null)
                {
                    return;
                }

                if (rs.GotArchiveFragmentsEvent != null)
                {
                    // Raised on the thread that completed the last read, not necessarily the UI
                    // thread; the sender is the private RequestState.
                    rs.GotArchiveFragmentsEvent(rs, new GotArchiveFragmentsEventArgs()
                    {
                        Fragments = frList
                    });
                }

            }




        }
    }
}
