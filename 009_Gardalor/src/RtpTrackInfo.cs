/// <summary>
/// Immutable pairing of a track descriptor with the track id and RTP payload type assigned to it.
/// </summary>
class RtpTrackInfo
{
    public readonly TrackDescriptor Track;
    public readonly byte TrackId;
    public readonly byte PayloadType;

    public RtpTrackInfo(TrackDescriptor sdpTracks, byte trackId, byte payloadType)
    {
        Track = sdpTracks;
        TrackId = trackId;
        PayloadType = payloadType;
    }
}
