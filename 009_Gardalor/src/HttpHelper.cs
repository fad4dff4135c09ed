using System;
using System.IO;
using System.Net;
using System.Text;

/// <summary>Answers and relays of the raw HTTP processors.</summary>
internal static class HttpHelper
{
    /// <summary>Answers with the status and a plain-text message.</summary>
    public static void SendWebErrorMessage(HttpListenerResponse response, HttpStatusCode code, string message)
    {
        var bytes = Encoding.UTF8.GetBytes(message ?? string.Empty);
        response.StatusCode = (int)code;
        response.ContentType = "text/plain; charset=utf-8";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Sends the client's request on to <paramref name="address"/> (the same path and query) and streams the
    /// answer back: status, content type and body. A failed relay answers 502.
    /// </summary>
    public static void ProxyHttpRequest(HttpListenerContext context, HttpRequestClient client, string address, int timeoutMs)
    {
        var target = address.TrimEnd('/') + context.Request.RawUrl;
        try
        {
            using (var answer = client.Send(context.Request, target, timeoutMs))
            {
                context.Response.StatusCode = (int)answer.StatusCode;
                context.Response.ContentType = answer.ContentType;
                using (var body = answer.GetResponseStream())
                    body.CopyTo(context.Response.OutputStream);
            }
        }
        catch (WebException e)
        {
            var answer = e.Response as HttpWebResponse;
            if (answer == null)
            {
                Logger.LogException(e, "Relay to " + target);
                SendWebErrorMessage(context.Response, HttpStatusCode.BadGateway, "The gateway does not answer");
                return;
            }
            using (answer)
            {
                context.Response.StatusCode = (int)answer.StatusCode;
                using (var body = answer.GetResponseStream())
                    body.CopyTo(context.Response.OutputStream);
            }
        }
    }
}

/// <summary>Sends an incoming request on to another HTTP server (method, headers that matter, body).</summary>
internal class HttpRequestClient
{
    public HttpWebResponse Send(HttpListenerRequest request, string targetUrl, int timeoutMs)
    {
        var web = (HttpWebRequest)WebRequest.Create(targetUrl);
        web.Method = request.HttpMethod;
        web.Timeout = timeoutMs;
        web.ReadWriteTimeout = timeoutMs;
        web.Proxy = null;
        web.KeepAlive = false;
        if (request.Headers["Authorization"] != null)
            web.Headers[HttpRequestHeader.Authorization] = request.Headers["Authorization"];
        if (request.Headers["Cookie"] != null)
            web.Headers[HttpRequestHeader.Cookie] = request.Headers["Cookie"];
        if (request.HasEntityBody)
        {
            web.ContentType = request.ContentType;
            using (var body = web.GetRequestStream())
                request.InputStream.CopyTo(body);
        }
        return (HttpWebResponse)web.GetResponse();
    }
}
