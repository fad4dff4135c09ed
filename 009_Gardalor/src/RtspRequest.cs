/*
 * Holds the regular expressions that recognize each supported RTSP method and the HTTP tunnelling
 * requests. It also holds the helpers that derived requests use to pull out the URL and the
 * session cookie. GetCommandType classifies raw request text so the caller knows which subclass
 * Parse to call, and that Parse then matches the same pattern again to extract fields. Method
 * patterns are anchored at the start of the text, while header patterns are searched for anywhere
 * in it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.ClientServer.Rtsp.Requests;

internal class RtspRequest
{

    #region Readonly & Static Fields
    /// <summary>
    /// Without Multiline, '.' stops at line ends, but Match still scans every line, so the header
    /// may sit on any line.
    /// </summary>
    protected static readonly Regex CSeqPattern = new Regex(".*CSeq\\s*:\\s*(?<CSeq>\\d+)");

    /// <summary>
    /// [\s\S]* spans line breaks, so the Accept header may appear on any line after the GET request
    /// line.
    /// </summary>
    protected static readonly Regex HttpGetPattern = new Regex(@"^GET\s+(?<url>.+)\s+HTTP/1.*[\s\S]*Accept\s*:\s*application/x-rtsp-tunnelled\b");

    protected static readonly Regex HttpPostPattern = new Regex(@"^POST\s+(?<url>.+)\s+HTTP/1.*[\s\S]*Content-Type\s*:\s*application/x-rtsp-tunnelled");

    /// <summary>
    /// The greedy [\s\S]* backtracks from the end, so the captured body is the rest of the line
    /// after the last blank line.
    /// </summary>
    protected static readonly Regex HttpPostBodyPattern = new Regex(@"^POST\s+(?<url>.+)\s+HTTP/1.*[\s\S]*Content-Type\s*:\s*application/x-rtsp-tunnelled[\s\S]*\r\n\r\n(?<base64>.+)");

    /// <summary>
    /// Matching is case-sensitive, so the header name must be lowercase. The value runs over
    /// letters, digits and underscores.
    /// </summary>
    private static readonly Regex SessionCookiePattern = new Regex(@".*x-sessioncookie\s*:\s*(?<xsessioncookie>[\d\w]+)\b");

    protected static readonly Regex OptionsPattern = new Regex(@"^OPTIONS\s+(?<url>.+)\s+RTSP/1.0\s*\b");

    protected static readonly Regex DescribePattern = new Regex(@"^DESCRIBE\s+(?<url>.+)\s+RTSP/1.0\s*\b");

    protected static readonly Regex SetupPattern = new Regex(@"^SETUP\s+(?<url>.+)\s+RTSP/1.0\s*\b");

    protected static readonly Regex PlayPattern = new Regex(@"^PLAY\s+(?<url>.+)\s+RTSP/1.0\s*\b");

    protected static readonly Regex TeardownPattern = new Regex(@"^TEARDOWN\s+(?<url>.+)\s+RTSP/1.0\s*\b");

    protected static readonly Regex GetParameterPattern = new Regex(@"^GET_PARAMETER\s+(?<url>.+)\s+RTSP/1.0\s*\b");

    protected static readonly Regex RtspVersionPattern = new Regex(@"RTSP/1.0\s*\b");

    #endregion //Readonly & Static Fields

    public static bool HasRtspVersion(string input)
    {
        return RtspVersionPattern.IsMatch(input);
    }

    public static CommandTypes GetCommandType(string input)
    {
        // Empty input means nothing was read, so the method throws rather than returning Unknown.
        if (string.IsNullOrEmpty(input))
            throw new RtspException("Can't read command from network.");
        if (HttpGetPattern.IsMatch(input))
            return CommandTypes.HttpGet;
        if (HttpPostPattern.IsMatch(input))
            return CommandTypes.HttpPost;
        if (GetParameterPattern.IsMatch(input))
            return CommandTypes.GetParameter;
        if (OptionsPattern.IsMatch(input))
            return CommandTypes.Options;
        if (DescribePattern.IsMatch(input))
            return CommandTypes.Describe;
        if (SetupPattern.IsMatch(input))
            return CommandTypes.Setup;
        if (PlayPattern.IsMatch(input))
            return CommandTypes.Play;
        if (TeardownPattern.IsMatch(input))
            return CommandTypes.Teardown;
        return CommandTypes.Unknown;
    }

    protected static bool TryMatchUrl(Regex expression, string input, out string url)
    {
        url = string.Empty;
        var match = expression.Match(input);
        if (!match.Success)
            return false;
        url = match.Groups["url"].Value;
        return true;
    }

    protected static bool TryMatchSessionCookie(string input, out string sessionCookie)
    {
        sessionCookie = string.Empty;
        var match = SessionCookiePattern.Match(input);
        if (!match.Success)
            return false;
        sessionCookie = match.Groups["xsessioncookie"].Value;
        return true;
    }

}
