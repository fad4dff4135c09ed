/// <summary>
/// Parses a TEARDOWN request. The request line and the CSeq are required, but only the CSeq is
/// kept, and the answer is a plain OK response carrying it.
/// </summary>
internal class TeardownRequest : SequencedRequest
{
    public TeardownRequest(int cSeq)
        : base(cSeq)
    {
    }
    public OkResponse CreateResponse()
    {
        return new OkResponse(CSeq);
    }

    public static TeardownRequest Parse(string input)
    {
        string url;
        if (!RtspRequest.TryMatchUrl(TeardownPattern, input, out url))
            return null;
        int cSeq;
        if (!SequencedRequest.TryParseCSeq(input, out cSeq))
            return null;
        return new TeardownRequest(cSeq);
    }
}
