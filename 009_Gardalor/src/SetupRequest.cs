/*
 * Parses a SETUP request into its full URL, the base path before the track segment, the track name
 * and the interleaved channel pair. The URL is normalized so a track id follows a slash, and the
 * last "/name=digits" segment is taken as the track. The Transport header supplies the channels,
 * which default to 0 and 1. Any failed step returns null.
 */
using System;
using System.Text.RegularExpressions;

internal class SetupRequest : SequencedRequest
{
    #region Fields

    public readonly string Url;
    public readonly string BaseUrl;
    public readonly string TrackName;
    public readonly byte InterleavedStart;
    public readonly byte InterleavedEnd;
    /// <summary>
    /// The greedy .* makes this catch the last slash-separated name=number segment, such as
    /// "trackID=2" in "a/b/trackID=2".
    /// </summary>
    private static readonly Regex TrackPattern = new Regex(".*/(?<track>\\w+=\\d+)\\s*");
    /// <summary>
    /// Only a header in exactly this form counts. Any other transport text leaves the default
    /// channels in place.
    /// </summary>
    private static readonly Regex TransportPattern = new Regex(".*Transport\\s*:\\s*RTP/AVP/TCP;unicast;interleaved=\\s*(?<interleaved0>\\d+)\\s*-\\s*(?<interleaved1>\\d+).*");
    #endregion Fields

    public SetupRequest(int cSeq, string url, string path, string track,
        byte first, byte second) : base(cSeq)
    {
        Url = url;
        BaseUrl = path;
        TrackName = track;
        InterleavedStart = first;
        InterleavedEnd = second;
    }

    public InterleavedSetupResponse CreateResponse(int sessionId, byte rtpId, byte rtcpId)
    {
        return new InterleavedSetupResponse(CSeq, sessionId, rtpId, rtcpId);
    }

    public static SetupRequest Parse(string input)
    {
        string url;
        if (!RtspRequest.TryMatchUrl(SetupPattern, input, out url))
            return null;
        int cSeq;
        if (!SequencedRequest.TryParseCSeq(input, out cSeq))
            return null;
        url = FixTrackID(url);
        var trackMatch = TrackPattern.Match(url);
        if (!trackMatch.Success)
            return null;
        var track = trackMatch.Groups["track"].Value;
        // For "a/b/trackID=2", pos is 3 and the path is "a/b". A track at position 0 leaves no
        // path, so the parse fails.
        var pos = url.IndexOf("/" + track, StringComparison.InvariantCulture);
        if (pos <= 0)
            return null;
        var path = url.Substring(0, pos);
        //Transport: RTP/AVP/TCP;unicast;interleaved=0-1
        var transportMatch = TransportPattern.Match(input);
        byte first = 0;
        byte second = 1;
        if (transportMatch.Success)
        {
            string firstText = transportMatch.Groups["interleaved0"].Value;
            string secondText = transportMatch.Groups["interleaved1"].Value;
            // A channel number above 255 fails the byte parse and rejects the whole request.
            if (!byte.TryParse(firstText, out first))
                return null;
            if (!byte.TryParse(secondText, out second))
                return null;
        }

        return new SetupRequest(cSeq, url, path, track, first, second);
    }

    private static string FixTrackID(string url)
    {
        // For "a/btrackID=2", a slash is inserted to give "a/b/trackID=2". Only the first
        // "trackID=" is changed.
        if (url.IndexOf("/trackID=", StringComparison.InvariantCulture) == -1)
        {
            var indexOf = url.IndexOf("trackID=", StringComparison.InvariantCulture);
            if (indexOf != -1)
                url = url.Insert(indexOf, "/");
        }
        return url;
    }
}
