using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Frames;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Decodes the video frames of one stream into BGR24 pictures for the client's viewers: MPEG-4 and H.264 with the
/// decoders of the decoder service (its McLibav decoders), MJPEG with the framework's JPEG decoder (GDI+). A
/// stream's decoder is made at its first frame and made anew when the stream changes its format.
/// </summary>
public sealed class VideoFrameDecoder : IDisposable
{
    private static readonly DecodingSubscriberParams Bgr = new DecodingSubscriberParams(McPixelFormats.BGR24, IppScaleQuality.Linear, Int32Size.Empty);

    private readonly IDecoderService _decoderService;
    private DecoderBase _decoder;
    private FrameEncodingFormats _decoderFormat;
    private DecodedFrame2 _decoded;
    private ConvertedFrame _converted;

    public VideoFrameDecoder(IDecoderService decoderService)
    {
        if (decoderService == null)
            throw new ArgumentNullException("decoderService");
        _decoderService = decoderService;
    }

    /// <summary>The frame's picture (BGR24, 24 bits a pixel) with the frame's time, or null when the frame gives none (a
    /// sound frame, a dependent frame before the stream's first key frame, a broken frame).</summary>
    public ImageData Decode(RawFrame frame)
    {
        if (frame == null)
            throw new ArgumentNullException("frame");
        var data = frame.UndecodedRefData;
        if (data == null || data.Length == 0)
            return null;
        var kind = RawFrameWrapper.CreateFromRawFrame(frame);
        if (kind.IsMjpeg())
            return DecodeJpeg(data, frame.TimeStamp);
        bool isMpeg4 = kind.IsMpeg4();
        if (!isMpeg4 && !kind.IsH264())
            return null;
        var format = isMpeg4 ? FrameEncodingFormats.MPEG4_I : FrameEncodingFormats.H264_I;
        if (_decoder == null || _decoderFormat != format)
        {
            // A stream is taken up at a key frame: the dependent frames before it are of no use.
            if (!kind.IsIFrame())
                return null;
            ReleaseDecoder();
            _decoder = _decoderService.CreateDecoderFromSource(new DecodingSource(format), Bgr);
            _decoderFormat = format;
        }

        var required = VideoRequiredTypes.Image;
        bool decoded;
        var mpeg4 = _decoder as VideoDecoderBase;
        if (mpeg4 != null)
        {
            var mpeg4Frame = frame as RawMPEG4IFrame;
            if (!mpeg4.IsReady)
            {
                // The stream's configuration (VOL header) comes with its key frames, or in front of their data.
                byte[] spec = mpeg4Frame != null && mpeg4Frame.SpecInitData != null ? mpeg4Frame.SpecInitData : ToArray(data);
                if (mpeg4.InitializeWithSpec(spec) != 0)
                    return null;
            }
            decoded = mpeg4.TryDecodeFrame(data, ref required, ref _decoded, ref _converted, Int32Size.Empty);
        }
        else
        {
            // H.264: the parameter sets of a key frame go in front of its data.
            var h264Frame = frame as RawH264IFrame;
            if (h264Frame != null && h264Frame.SpecInitData != null && h264Frame.SpecInitData.Length > 0)
            {
                var whole = new byte[h264Frame.SpecInitData.Length + data.Length];
                Buffer.BlockCopy(h264Frame.SpecInitData, 0, whole, 0, h264Frame.SpecInitData.Length);
                Buffer.BlockCopy(data.Buffer, data.Offset, whole, h264Frame.SpecInitData.Length, data.Length);
                data = new ReferencedBytes(whole);
            }
            decoded = ((FfmpegFrameDecoderAlt)_decoder).TryDecodeFrame(data, ref required, ref _decoded, ref _converted, Int32Size.Empty);
        }
        if (!decoded || _converted.Data == null)
            return null;
        var size = _decoded.DisplaySize;
        int stride = _converted.AlignedWidth * 3;
        var picture = new byte[stride * size.Height];
        Buffer.BlockCopy(_converted.Data, 0, picture, 0, Math.Min(picture.Length, _converted.Data.Length));
        return new ImageData(size.Width, size.Height, picture, frame.TimeStamp, 24, stride);
    }

    private static ImageData DecodeJpeg(IReferencedBytes data, DateTime time)
    {
        try
        {
            using (var stream = new MemoryStream(data.Buffer, data.Offset, data.Length, false))
            using (var bitmap = new Bitmap(stream))
            {
                var bits = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    var picture = new byte[bits.Stride * bitmap.Height];
                    Marshal.Copy(bits.Scan0, picture, 0, picture.Length);
                    return new ImageData(bitmap.Width, bitmap.Height, picture, time, 24, bits.Stride);
                }
                finally
                {
                    bitmap.UnlockBits(bits);
                }
            }
        }
        catch (ArgumentException)
        {
            // Not a picture that GDI+ reads.
            return null;
        }
    }

    private static byte[] ToArray(IReferencedBytes data)
    {
        var bytes = new byte[data.Length];
        Buffer.BlockCopy(data.Buffer, data.Offset, bytes, 0, data.Length);
        return bytes;
    }

    private void ReleaseDecoder()
    {
        var disposable = _decoder as IDisposable;
        if (disposable != null)
            disposable.Dispose();
        _decoder = null;
    }

    public void Dispose()
    {
        ReleaseDecoder();
    }
}
