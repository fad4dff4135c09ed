/// <summary>
/// Parses an OPTIONS request into its URL and CSeq, returning null when either is missing. It
/// answers with a response that carries only the CSeq.
/// </summary>
internal class OptionsRequest : SequencedRequest
{
    public readonly string Url;

    public OptionsRequest(string url, int cSeq) : base(cSeq)
    {
        Url = url;
    }
    public OptionsResponse CreateResponse()
    {
        return new OptionsResponse(CSeq);
    }

    public static OptionsRequest Parse(string input)
    {
        string url;
        if (!TryMatchUrl(OptionsPattern, input, out url))
            return null;
        int cSeq;
        if (!SequencedRequest.TryParseCSeq(input, out cSeq))
            return null;
        return new OptionsRequest(url, cSeq);
    }
}
