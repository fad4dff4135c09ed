/*
 * Parses a GET_PARAMETER request into its URL, its CSeq and the lines of its body, and answers it
 * with a response built from headers the caller supplies. Only the request line and the CSeq can
 * make parsing fail; a missing or malformed body becomes an empty line array.
 */
using System;
using System.Collections.Specialized;

internal class GetParameterRequest : SequencedRequest
{
    public readonly string Url;
    public readonly string[] BodyLines;
    public GetParameterRequest(string url, int cSeq, string[] parameters)
        : base(cSeq)
    {
        Url = url;
        BodyLines = parameters;
    }

    public GetParameterResponse CreateResponse(NameValueCollection headers)
    {
        return new GetParameterResponse(CSeq, headers);
    }

    public static bool TryParse(string input, out GetParameterRequest instance)
    {
        instance = null;
        string url;
        if (!TryMatchUrl(GetParameterPattern, input, out url))
            return false;
        int cSeq;
        if (!TryParseCSeq(input, out cSeq))
            return false;
        string[] parameters;
        // A body that can't be split out is not an error, so BodyLines is never null.
        if (!TryParseBody(input, out parameters))
            parameters = new string[0];
        instance = new GetParameterRequest(url, cSeq, parameters);
        return true;
    }

    private static bool TryParseBody(string input, out string[] parameters)
    {
        parameters = null;
        if (string.IsNullOrEmpty(input))
            return false;
        // The split must give exactly two pieces: headers and body. With no body, the empty tail
        // is dropped and one piece remains. A body holding its own blank line gives three pieces.
        // Both cases fail.
        var delimiters = new string[] { "\r\n\r\n" };
        var split = input.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
        if (split.Length != 2)
            return false;
        var body = split[1];
        var delimiterBodySplitor = new string[] { "\r\n" };
        // Empty lines are dropped, so the body "a\r\nb\r\n" gives two parameters, "a" and "b".
        parameters = body.Split(delimiterBodySplitor, StringSplitOptions.RemoveEmptyEntries);
        return parameters.Length > 0;
    }
}
