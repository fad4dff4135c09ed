using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Base of the raw HTTP request processors, registered by RawRequestProcessorRegInfoAttribute. The dispatcher
    /// creates one per request, hands it the HTTP context and the caller's credentials, then calls Execute:
    /// the header hooks run first, then ProcessRequest writes the answer. The response is closed by the
    /// dispatcher afterwards.
    /// </summary>
    public abstract class RequestProcessorBase
    {
        private HttpListenerContext _context;
        private Dictionary<string, string> _queryString;

        /// <summary>What the processor reports as its outcome (for the log).</summary>
        public RequestProcessingResult ProcessingResult { get; } = new RequestProcessingResult();

        /// <summary>The credentials the request came with (null when it carried none).</summary>
        public AuthInfo Session { get; private set; }

        /// <summary>The user that the credentials name (null for the super user or no credentials).</summary>
        public User CurrentUser { get; private set; }

        /// <summary>Set when the server stops while the request runs; long answers end their loops on it.</summary>
        public bool Stopped { get; private set; }

        protected HttpListenerRequest Request { get { return _context.Request; } }

        protected HttpListenerResponse Response { get { return _context.Response; } }

        protected HttpListenerRequest HttpListenerRequest { get { return _context.Request; } }

        protected HttpListenerResponse HttpListenerResponse { get { return _context.Response; } }

        /// <summary>Hands the processor its request; called by the dispatcher before Execute.</summary>
        public void Attach(HttpListenerContext context, AuthInfo session, User user)
        {
            _context = context;
            Session = session;
            CurrentUser = user;
        }

        /// <summary>Runs the processor on the attached request.</summary>
        public void Execute()
        {
            _WriteCommonHeaders();
            SetNoCacheHeaders();
            ConfigureResponse();
            ProcessRequest();
        }

        /// <summary>Writes the answer. The default answers 404, for a route that has nothing to serve.</summary>
        public virtual void ProcessRequest()
        {
            SendEmptyResponseWithError();
        }

        public void Stop()
        {
            Stopped = true;
        }

        protected virtual void _WriteCommonHeaders()
        {
        }

        protected virtual void SetNoCacheHeaders()
        {
        }

        protected virtual void ConfigureResponse()
        {
        }

        protected HttpListenerContext GetContext()
        {
            return _context;
        }

        protected HttpListenerRequest GetRequest()
        {
            return _context.Request;
        }

        protected HttpListenerResponse GetResponse()
        {
            return _context.Response;
        }

        protected AuthInfo GetCredentials()
        {
            return Session;
        }

        /// <summary>The query parameters, names without case; the last of a repeated name wins.</summary>
        protected Dictionary<string, string> GetQueryString()
        {
            if (_queryString == null)
            {
                _queryString = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var query = _context.Request.QueryString;
                foreach (string key in query.AllKeys)
                {
                    if (key != null)
                        _queryString[key] = query[key];
                }
            }
            return _queryString;
        }

        protected Dictionary<string, string> GetRequestParameters()
        {
            return GetQueryString();
        }

        /// <summary>Answers with the given status and a plain-text body.</summary>
        protected void TrySetResult(HttpStatusCode code, string text)
        {
            try
            {
                WriteText(code, text);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "TrySetResult");
            }
        }

        /// <summary>Answers 400 Bad Request with the given text.</summary>
        protected void TrySetResult(string text)
        {
            TrySetResult(HttpStatusCode.BadRequest, text);
        }

        protected void RespondBadRequest(string text)
        {
            TrySetResult(HttpStatusCode.BadRequest, text);
        }

        /// <summary>Answers 404 Not Found with no body.</summary>
        protected void SendEmptyResponseWithError()
        {
            try
            {
                Response.StatusCode = (int)HttpStatusCode.NotFound;
                Response.ContentLength64 = 0;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "SendEmptyResponseWithError");
            }
        }

        /// <summary>
        /// The header of one part of a streamed answer, as the clients' stream parsers read it: Content-Type,
        /// Content-Length, Timestamp (local time as text), BinaryTimestamp (DateTime.ToBinary), a blank line.
        /// </summary>
        protected static byte[] CreateDataHeader(string contentType, int length, DateTime timestampUtc)
        {
            return Encoding.UTF8.GetBytes(DataHeaderLines(contentType, length, timestampUtc) + "\r\n");
        }

        /// <summary>The header of a frame part, which also says whether it is "realtime" or "archive" and which query it answers.</summary>
        protected static byte[] CreateFrameHeader(string contentType, string kind, int length, DateTime timestampUtc, Guid queryId)
        {
            return Encoding.UTF8.GetBytes(DataHeaderLines(contentType, length, timestampUtc) +
                                          "Kind: " + kind + "\r\nQueryId: " + queryId + "\r\n\r\n");
        }

        /// <summary>A text message of a streamed answer, such as "End of archive".</summary>
        protected static string CreateXmlHeader(string message)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><message>" + System.Security.SecurityElement.Escape(message) + "</message>";
        }

        /// <summary>What keeps a streamed answer alive while it has nothing to send: an empty line, which the parsers skip.</summary>
        protected byte[] GetKeepAlivePacket()
        {
            return Encoding.ASCII.GetBytes("\r\n");
        }

        /// <summary>The client's session cookie (RelayState), passed on to the requests made for it; null when it sent none.</summary>
        protected Cookie GetSessionCookie()
        {
            return _context.Request.Cookies["RelayState"];
        }

        private static string DataHeaderLines(string contentType, int length, DateTime timestampUtc)
        {
            return "Content-Type: " + contentType + "\r\nContent-Length: " + length +
                   "\r\nTimestamp: " + timestampUtc.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) +
                   "\r\nBinaryTimestamp: " + timestampUtc.ToBinary() + "\r\n";
        }

        private void WriteText(HttpStatusCode code, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            Response.StatusCode = (int)code;
            Response.ContentType = "text/plain; charset=utf-8";
            Response.ContentLength64 = bytes.Length;
            Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>The outcome that a raw processor reports: the name of the step that succeeded.</summary>
    public class RequestProcessingResult
    {
        public string SuccessLabel { get; private set; }

        public bool TrySetSuccessSafe(string label)
        {
            if (SuccessLabel != null)
                return false;
            SuccessLabel = label;
            return true;
        }
    }
}
