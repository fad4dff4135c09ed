/*
 * Parses a DESCRIBE request into its URL and CSeq. It then builds the matching response from the
 * SDP text, the media source and the current UTC time in ticks. Parse returns null if the request
 * line or the CSeq header fails to match.
 */
using System;

internal class DescribeRequest : SequencedRequest
{
    public readonly string Url;

    public DescribeRequest(string url, int cSeq) : base(cSeq)
    {
        Url = url;
    }

    public DescribeResponse CreateResponse(string sdp, MediaSource resource)
    {
        return new DescribeResponse(sdp, CSeq, resource, DateTime.UtcNow.Ticks);
    }

    public static DescribeRequest Parse(string input)
    {
        string url;
        if (!TryMatchUrl(DescribePattern, input, out url))
            return null;
        int cSeq;
        if (!SequencedRequest.TryParseCSeq(input, out cSeq))
            return null;
        return new DescribeRequest(url, cSeq);
    }
}
