/*
 * Serializes a 200 OK answer to SETUP over TCP. With CSeq 3, channels 0 and 1 and session 42, it
 * writes "CSeq: 3", "Transport: RTP/AVP/TCP;unicast;interleaved=0-1" and "Session: 42" lines,
 * ending in a blank line.
 */
using Gardalor.ClientServer.Rtsp.Requests;

internal class InterleavedSetupResponse : SequencedResponse
{
    #region Fields

    private readonly byte _rtpChannel;
    private readonly byte _rtcpChannel;
    private readonly int _session;

    #endregion //Fields

    public InterleavedSetupResponse(int cSeq, int session, byte rtpId, byte rtcpId)
        : base(cSeq)
    {
        _session = session;
        _rtpChannel = rtpId;
        _rtcpChannel = rtcpId;
    }

    public override string Serialize()
    {
        return string.Format("{1} 200 OK{0}CSeq: {2}{0}Transport: RTP/AVP/TCP;unicast;interleaved={3}-{4}{0}Session: {5}{0}{0}", "\r\n", "RTSP/1.0", CSeq, _rtpChannel, _rtcpChannel, _session);
    }
}
