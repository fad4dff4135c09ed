/*
 * Pairs a frame type with its own referenced copy of a list of RTP packets. The copy is released
 * on Dispose, and Clone makes a further copy so each holder releases only its own reference. After
 * disposal the packets can no longer be read or cloned.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.Rtsp.MediaSources;

class RtpPackedFramesWrapper : IDisposable, IReferencedData
{
    public readonly RtpFrameTypes FrameType;
    readonly ReferencedList<RtpPacket> rtpPackets;
    private volatile bool IsDisposed;

    public ReferencedList<RtpPacket> RtpPackets
    {
        get
        {
            if (IsDisposed)
                throw new ObjectDisposedException("Rtsp gjyioiwwr");
            return rtpPackets;
        }
    }

    public RtpPackedFramesWrapper(RtpFrameTypes rtpFrameType, ReferencedList<RtpPacket> rtpPackets)
    {
        if (rtpPackets == null)
            throw new ArgumentNullException(nameof(rtpPackets));

        this.FrameType = rtpFrameType;
        this.rtpPackets = rtpPackets.CreateReferencedListCopy();
    }

    public void Dispose()
    {
        if (IsDisposed)
            return;
        try
        {
            rtpPackets.Dispose();
            // The flag is set only after the list is released; if release throws, the error is
            // logged and the wrapper stays undisposed.
            IsDisposed = true;
        }
        catch (Exception ex)
        {
            RtspLog.WriteExceptionInfo(ex, "Rtsp Disposed dfg,dgflfdlg");
        }
    }

    public IReferencedData CreateReferencedCopy()
    {
        return Clone();
    }

    public RtpPackedFramesWrapper Clone()
    {
        if (IsDisposed)
            throw new ObjectDisposedException("Rtsp gfdmfdmlaadl");

        return new RtpPackedFramesWrapper(FrameType, rtpPackets);
    }

    /// <summary>
    /// Everything except G711U counts as video, including Mjpeg.
    /// </summary>
    public bool IsVideo => FrameType != RtpFrameTypes.G711U;

    /// <summary>
    /// Only H264P is dependent, so sound and Mjpeg frames count as independent.
    /// </summary>
    public bool IsIndependent => FrameType != RtpFrameTypes.H264P;
}
