using Gardalor.ClientServer.Rtsp.MediaSources;

abstract class TrackDescriptor
{
    public readonly string TrackName;

    protected TrackDescriptor(string trackNameWithNumber)
    {
        if (string.IsNullOrEmpty(trackNameWithNumber))
            throw new System.ArgumentNullException(nameof(trackNameWithNumber));

        TrackName = trackNameWithNumber;
    }

    public abstract string GetSdpDescription();

    public abstract bool SupportsFrameType(RtpFrameTypes frame);
}

class AudioTrackDescriptor : TrackDescriptor
{
    public AudioTrackDescriptor(string trackNameWithNumber) : base(trackNameWithNumber)
    {
    }

    public override string GetSdpDescription()
    {
        // Static payload 0 needs no rtpmap line; b=AS:64 states the audio bandwidth in kilobits
        // per second.
        return $"m=audio 0 RTP/AVP 0{"\r\n"}b=AS:64{"\r\n"}a=control:{TrackName}{"\r\n"}";
    }

    public override bool SupportsFrameType(RtpFrameTypes frame)
    {
        return frame == RtpFrameTypes.G711U;
    }
}

class H264TrackDescriptor : TrackDescriptor
{
    public readonly Gardalor.IReferencedBytes SpsBytes;
    public readonly Gardalor.IReferencedBytes PpsBytes;

    public H264TrackDescriptor(string trackNameWithNumber, Gardalor.IReferencedBytes spsParamSet, 
		Gardalor.IReferencedBytes ppsParamSet) : base(trackNameWithNumber)
    {
        // Copies are taken so the descriptor keeps the parameter sets alive apart from the
        // caller's references.
        SpsBytes = spsParamSet.CreateReferencedBytesCopy();            
        PpsBytes = ppsParamSet.CreateReferencedBytesCopy();
    }

    public override string GetSdpDescription()
    {
        // Skips the 4-byte prefix and the NAL header byte, then reads the three bytes that H.264
        // defines as profile, constraint flags and level.
        var profileLevel = BigEndianCodec.ReadUInt24(SpsBytes.Buffer, 
			SpsBytes.Offset + 5, System.BitConverter.IsLittleEndian);
        // Hex rendering of the 24-bit value, e.g. 0x42E01F becomes 42E01F.
        var stringProfileLevel = profileLevel.ToString("X2");

        // Both sets are encoded without their 4-byte prefix, starting at the NAL header.
        var base64Sps = System.Convert.ToBase64String(SpsBytes.Buffer, 
			SpsBytes.Offset + 4, SpsBytes.Length - 4);
        var base64Pps = System.Convert.ToBase64String(PpsBytes.Buffer, 
			PpsBytes.Offset + 4, PpsBytes.Length - 4);
        return $"m=video 0 RTP/AVP 96{"\r\n"}a=control:{TrackName}{"\r\n"}" +
            $"a=rtpmap:96 H264/90000{"\r\n"}" +
            $"a=fmtp:96 profile-level-id={stringProfileLevel};sprop-parameter-sets={base64Sps},{base64Pps}{"\r\n"}";
    }

    public override bool SupportsFrameType(RtpFrameTypes frame)
    {
        return frame == RtpFrameTypes.H264I || frame == RtpFrameTypes.H264P;
    }
}

class JpegTrackDescriptor : TrackDescriptor
{
    public JpegTrackDescriptor(string trackNameWithNumber) : base(trackNameWithNumber)
    {
    }

    public override string GetSdpDescription()
    {
        return $"m=video 0 RTP/AVP 26{"\r\n"}" +
            $"a=control:{TrackName}{"\r\n"}" +
            $"a=rtpmap:26 JPEG/90000{"\r\n"}";
    }

    public override bool SupportsFrameType(RtpFrameTypes frame)
    {
        return frame == RtpFrameTypes.Mjpeg;
    }
}
