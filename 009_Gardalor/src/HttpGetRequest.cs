/// <summary>
/// Parses the GET half of an RTSP-over-HTTP tunnel. The request must carry the tunnelling Accept
/// header and an x-sessioncookie header. It is answered with a tunnel response that takes no data.
/// </summary>
internal class HttpGetRequest : RtspRequest
{
    public readonly string Url;
    public readonly string SessionCookie;

    public HttpGetRequest(string url, string sessionCookie)
    {
        Url = url;
        SessionCookie = sessionCookie;
    }
    public HttpTunnelResponse CreateResponse()
    {
        return new HttpTunnelResponse();
    }
    public static HttpGetRequest Parse(string input)
    {
        string url;
        if (!RtspRequest.TryMatchUrl(HttpGetPattern, input, out url))
            return null;
        string sessionCookie;
        if (!RtspRequest.TryMatchSessionCookie(input, out sessionCookie))
            return null;
        return new HttpGetRequest(url, sessionCookie);
    }

}
