using System;
using System.IO;
using System.Net;

namespace Gardalor.ClientServer
{
    /// <summary>Sends an HTTP request on to another server of the system, as a proxy of the client that asked this one.</summary>
    public class ProxyClient
    {
        /// <summary>
        /// The other server's answer (an error status is an answer too); WebException only when the server does not
        /// answer at all.
        /// </summary>
        public HttpWebResponse Send(string method, string url, string authorization, byte[] body, int timeoutMs)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeoutMs;
            request.ReadWriteTimeout = timeoutMs;
            if (authorization != null)
                request.Headers[HttpRequestHeader.Authorization] = authorization;
            if (body != null && body.Length > 0)
            {
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                if (response == null)
                    throw;
                return response;
            }
        }
    }
}
