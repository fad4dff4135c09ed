using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gardalor.ClientServer.Rtsp.Responses;

// The RTSP answers that RtspRequestHandler and RtspSession send (RFC 2326).

internal abstract class SequencedResponse : RtspResponse
{
    protected const string NewLine = "\r\n";
    protected const string Version = "RTSP/1.0";

    public readonly int CSeq;

    protected SequencedResponse(int cSeq)
    {
        CSeq = cSeq;
    }

    protected string StatusLine(int code, string reason)
    {
        return string.Format("{0} {1} {2}{3}CSeq: {4}{3}", Version, code, reason, NewLine, CSeq);
    }
}

internal class OkResponse : SequencedResponse
{
    public OkResponse(int cSeq) : base(cSeq) { }

    public override string Serialize()
    {
        return StatusLine(200, "OK") + NewLine;
    }
}

internal class OptionsResponse : SequencedResponse
{
    public OptionsResponse(int cSeq) : base(cSeq) { }

    public override string Serialize()
    {
        return StatusLine(200, "OK") + "Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN, GET_PARAMETER" + NewLine + NewLine;
    }
}

internal class UnauthorizedResponse : SequencedResponse
{
    public UnauthorizedResponse(int cSeq) : base(cSeq) { }

    public override string Serialize()
    {
        return StatusLine(401, "Unauthorized") + "WWW-Authenticate: Basic realm=\"RTSP\"" + NewLine + NewLine;
    }
}

internal class BadRequestResponse : SequencedResponse
{
    public BadRequestResponse(int cSeq) : base(cSeq) { }

    public override string Serialize()
    {
        return StatusLine(400, "Bad Request") + NewLine;
    }
}

/// <summary>The answer to DESCRIBE: the SDP of the source's tracks, with the request URL as its base.</summary>
internal class DescribeResponse : SequencedResponse
{
    private readonly string _url;
    private readonly MediaSource _source;
    private readonly long _sessionVersion;

    public DescribeResponse(string url, int cSeq, MediaSource source, long sessionVersion)
        : base(cSeq)
    {
        _url = url;
        _source = source;
        _sessionVersion = sessionVersion;
    }

    public string GetSdp()
    {
        var sdp = new StringBuilder();
        sdp.Append("v=0").Append(NewLine);
        sdp.AppendFormat("o=- {0} {0} IN IP4 0.0.0.0", _sessionVersion).Append(NewLine);
        sdp.Append("s=Stream").Append(NewLine);
        sdp.Append("t=0 0").Append(NewLine);
        sdp.Append("a=control:*").Append(NewLine);
        foreach (var track in _source.Tracks)
            sdp.Append(track.GetSdpDescription());
        return sdp.ToString();
    }

    public override string Serialize()
    {
        var sdp = GetSdp();
        return StatusLine(200, "OK") +
               "Content-Base: " + _url.TrimEnd('/') + "/" + NewLine +
               "Content-Type: application/sdp" + NewLine +
               "Content-Length: " + Encoding.UTF8.GetByteCount(sdp) + NewLine + NewLine + sdp;
    }
}

/// <summary>The answer to GET_PARAMETER: the asked parameters as "name: value" lines in the body.</summary>
internal class GetParameterResponse : SequencedResponse
{
    private readonly NameValueCollection _parameters;

    public GetParameterResponse(int cSeq, NameValueCollection parameters)
        : base(cSeq)
    {
        _parameters = parameters ?? new NameValueCollection();
    }

    public override string Serialize()
    {
        var body = string.Concat(_parameters.AllKeys.Select(k => k + ": " + _parameters[k] + NewLine));
        if (body.Length == 0)
            return StatusLine(200, "OK") + NewLine;
        return StatusLine(200, "OK") + "Content-Type: text/parameters" + NewLine +
               "Content-Length: " + Encoding.UTF8.GetByteCount(body) + NewLine + NewLine + body;
    }
}

/// <summary>The HTTP answer that opens the GET side of RTSP over HTTP tunnelling.</summary>
internal class HttpTunnelResponse : RtspResponse
{
    public override string Serialize()
    {
        return "HTTP/1.0 200 OK\r\nServer: RTSP\r\nConnection: close\r\nCache-Control: no-store\r\nPragma: no-cache\r\nContent-Type: application/x-rtsp-tunnelled\r\n\r\n";
    }
}

/// <summary>What the session does after a request: the answer to send, what follows, and the frame reader once PLAY starts.</summary>
internal class ResponseDecision
{
    public ResponseDecision(RtspResponse response, HandlingResult handlingResult, Gardalor.ClientServer.Rtsp.Responses.Action action, IByteStreamReader followUp)
    {
        Response = response;
        HandlingResult = handlingResult;
        Action = action;
        FollowUp = followUp;
    }

    public RtspResponse Response { get; private set; }

    public HandlingResult HandlingResult { get; private set; }

    public Gardalor.ClientServer.Rtsp.Responses.Action Action { get; private set; }

    public IByteStreamReader FollowUp { get; private set; }
}

/// <summary>A stream that an RTSP client can DESCRIBE, SETUP and PLAY: its tracks.</summary>
internal interface MediaSource
{
    ICollection<TrackDescriptor> Tracks { get; }
}

/// <summary>The RTSP server's log, "Rtsp".</summary>
internal static class RtspLog
{
    private static readonly Gardalor.IMcLogger Log = Logger.CreateLogger("Rtsp");

    public static void WriteDebug(string text) { Log.LogDebug(text); }

    public static void WriteInfo(string text) { Log.LogInfo(text); }

    public static void WriteExceptionInfo(this Exception e, string text) { Log.LogInfoException(e, text); }

    public static void WriteExceptionDebug(this Exception e, string text) { Log.LogDebugException(e, text); }
}
