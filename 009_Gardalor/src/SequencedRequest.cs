/*
 * Adds the CSeq that every sequenced request carries. It also provides helpers that read the CSeq
 * and numeric Session headers from raw request text.
 */
using System.Text.RegularExpressions;

internal abstract class SequencedRequest : RtspRequest
{
    public readonly int CSeq;
    private static readonly Regex SessionPattern = new Regex(".*Session\\s*:\\s*(?<Session>\\d+)\\s*");
    protected SequencedRequest(int cSeq)
    {
        this.CSeq = cSeq;
    }

    protected static bool TryParseCSeq(string input, out int cSeq)
    {
        cSeq = 0;
        var match = RtspRequest.CSeqPattern.Match(input);
        if (!match.Success)
            return false;
        // Digits too large for int, such as eleven nines, fail here and make the whole parse fail.
        if (!int.TryParse(match.Groups["CSeq"].Value, out cSeq))
            return false;
        return true;
    }

    protected static bool TryParseSession(string input, out int session)
    {
        session = 0;
        // Only the leading digits of the Session value are read. A value that starts with a
        // non-digit fails to match.
        var match = SessionPattern.Match(input);
        if (!match.Success)
            return false;
        return int.TryParse(match.Groups["Session"].Value, out session);
    }
}
