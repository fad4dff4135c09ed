/*
 * Parses a PLAY request into its URL, its CSeq and a numeric session. An optional clock Range
 * start becomes a startTime parameter appended to the URL, so the start time reaches later code
 * only through Url.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

internal class PlayRequest : SequencedRequest
{
    #region Fields

    public readonly string Url;
    public readonly int Session;
    /// <summary>
    /// Captures only the start of an open "clock=" range: digits, a T, digits and an optional Z,
    /// followed by a dash. Any end time after the dash is ignored.
    /// </summary>
    private static readonly Regex RangePattern = new Regex(@".*Range\s*:\s*clock=(?<Range>\d+T\d+Z?)-", RegexOptions.IgnoreCase | RegexOptions.Multiline);

    #endregion Fields

    public PlayRequest(string url, int cSeq, int session)
        : base(cSeq)
    {
        Url = url;
        Session = session;
    }

    public PlayResponse CreateResponse(IEnumerable<PlayResponse.RtpInfo> rtpInfos, DateTime? clock)
    {
        return new PlayResponse(Url, CSeq, Session, rtpInfos, clock);
    }

    public static PlayRequest Parse(string input)
    {
        string url;
        if (!RtspRequest.TryMatchUrl(PlayPattern, input, out url))
            return null;
        int cSeq;
        if (!SequencedRequest.TryParseCSeq(input, out cSeq))
            return null;
        int session;
        if (!SequencedRequest.TryParseSession(input, out session))
            return null;
        var match = RangePattern.Match(input);
        if (match.Success)

        {
            // Upper-casing lets a lowercase t or z match these formats. The time part must have
            // four or six digits, and the Z form needs six. Range text that fits no format leaves
            // the URL unchanged.
            var formats = new[] { "yyyyMMddTHHmm", "yyyyMMddTHHmmss", "yyyyMMddTHHmmssZ" };
            DateTime parseTime;
            // The value is read as UTC and kept in UTC. It is then appended as "&startTime=" in
            // day.month.year hour:minute:second form.
            if (DateTime.TryParseExact(match.Groups["Range"].Value.ToUpperInvariant(), formats,
                CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parseTime))
                url = url + "&startTime=" + parseTime.ToString("dd.MM.yyyy HH:mm:ss");
        }
        return new PlayRequest(url, cSeq, session);
    }
}
