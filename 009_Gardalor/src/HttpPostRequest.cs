/*
 * Parses the POST half of an RTSP-over-HTTP tunnel into its URL, its x-sessioncookie value and an
 * optional base64 body. The POST line, the tunnelling Content-Type and the cookie are all
 * required; otherwise Parse returns null.
 */
using System.Text.RegularExpressions;

internal class HttpPostRequest : RtspRequest
{
    #region Fields

    public readonly string Url;
    public readonly string SessionCookie;
    public readonly string Base64Data;
    #endregion Fields

    private HttpPostRequest(string url, string sessionCookie, string base64Data)
    {
        Url = url;
        SessionCookie = sessionCookie;
        Base64Data = base64Data;
    }
    public static HttpPostRequest Parse(string input)
    {
        string url, base64Data;
        if (!TryMatchPost(input, out url, out base64Data))
            return null;
        string sessionCookie;
        if (!RtspRequest.TryMatchSessionCookie(input, out sessionCookie))
            return null;
        return new HttpPostRequest(url, sessionCookie, base64Data);

    }

    private static bool TryMatchPost(string input, out string url, out string base64Data)
    {
        url = string.Empty;
        base64Data = null;
        var match = HttpPostPattern.Match(input);
        if (!match.Success)
            return false;
        url = match.Groups["url"].Value;

        //optional base64Data
        match = HttpPostBodyPattern.Match(input);
        // A second match with the body pattern picks up the text after the last blank line. If no
        // text follows it, Base64Data stays null and the request still parses.
        if (match.Success)
            base64Data = match.Groups["base64"].Value;
        return true;
    }
}
