/*
 * Serializes a 200 OK answer to PLAY. It holds the CSeq, the session, an optional open clock range
 * and an RTP-Info header. That header has one entry per track, each giving the track URL, the
 * sequence number and the RTP timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rtsp.Requests;

internal class PlayResponse : SequencedResponse
{
    #region Fields

    private readonly string _baseUrl;
    private readonly int _session;
    private readonly IEnumerable<RtpInfo> _rtpInfos;
    private readonly DateTime? _clock;

    #endregion //Fields

    internal class RtpInfo
    {
        public readonly TrackDescriptor Track;
        public readonly uint RtpTime;
        public readonly ushort SequenceNumber;

        public RtpInfo(TrackDescriptor track, uint timestamp, ushort sequence)
        {
            Track = track;
            RtpTime = timestamp;
            SequenceNumber = sequence;
        }
    }

    public PlayResponse(string fileUrl, int cSeq, int session,
        IEnumerable<RtpInfo> rtpInfos, DateTime? clock)
        : base(cSeq)
    {
        _session = session;
        _rtpInfos = rtpInfos;
        _baseUrl = fileUrl;
        _clock = clock;
    }

    public override string Serialize()
    {
        // The info sequence is enumerated here, when the text is built, not in the constructor.
        var rtpInfosCollection = _rtpInfos.Select(FormatRtpInfoEntry);
        var rtpInfos = string.Join(",", rtpInfosCollection);
        var rtpInfo = string.Format("RTP-Info: {0}", rtpInfos);
        // With a clock, the Range line ends in its own CRLF; without one, nothing is written and
        // RTP-Info follows Session directly. The clock is formatted as given, followed by a
        // literal Z.
        var clock = _clock == null ? string.Empty :
          string.Format("Range: clock={0:yyyyMMddTHHmmss}Z-{1}", _clock.Value, "\r\n");
        return string.Format("{1} 200 OK{0}CSeq: {2}{0}Session: {3}{0}{4}{5}{0}{0}", "\r\n", "RTSP/1.0", CSeq, _session, clock, rtpInfo);
    }

    private string FormatRtpInfo(RtpInfo rtpInfo)
    {
        // For base "a/b", track "trackID=1", seq 5 and rtptime 1000, this gives
        // "url=a/b/trackID=1;seq=5;rtptime=1000". The entries are joined with commas.
        return string.Format("url={0}/{1};seq={2};rtptime={3}", _baseUrl, rtpInfo.Track.TrackName, rtpInfo.SequenceNumber, rtpInfo.RtpTime);
    }

    private string FormatRtpInfoEntry(RtpInfo arg)
    {
        return FormatRtpInfo(arg);
    }
}
