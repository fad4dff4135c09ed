using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Gardalor;
using Gardalor.DecodingSystem;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The decoding service of a program (server, gateway, configurator): it hands out the converters that turn
/// the sound frames of the channels into other sound formats. The conversions of PCM and G.711 are done here;
/// a program that holds the native decoders (066's decoder service) serves the other sound formats by a
/// converter derived from SoundFrameConverter (DecodeToPcm) and a service derived from this one.
/// </summary>
public interface IFrameDecodingService : IService
{
    /// <summary>A new converter of sound frames; the caller disposes it.</summary>
    SoundFrameConverter CreateSoundFrameConverter();

    /// <summary>A distributor that decodes the stream of the channel on its own thread; the caller disposes it.</summary>
    CpuAsyncFrameDistributor CreateCpuAsyncDistributor(IRawFramesProvider provider, Gardalor.IpDevices.ChannelStreamTypes streamType, FrameDecodingOutput output);
}

public class FrameDecodingService : IFrameDecodingService
{
    public virtual SoundFrameConverter CreateSoundFrameConverter()
    {
        return new SoundFrameConverter();
    }

    public CpuAsyncFrameDistributor CreateCpuAsyncDistributor(IRawFramesProvider provider, Gardalor.IpDevices.ChannelStreamTypes streamType, FrameDecodingOutput output)
    {
        return new CpuAsyncFrameDistributor(this, provider, streamType, output);
    }

    /// <summary>
    /// A frame decoded for the distributors: sound to 16-bit PCM (by the converter), MJPEG pictures to BGR24; null
    /// for a format that is not decoded here (a service derived from this one decodes more).
    /// </summary>
    public virtual IRawFrame DecodeFrame(FrameRef frame, ISoundFrameConverter converter)
    {
        RawFrame raw = frame.FrameWrapper.Frame;
        if (raw is RawSoundFrame)
        {
            IReferencedBytes pcm = converter.GetSoundFragment(frame);
            if (pcm == null)
                return null;
            var samples = new short[pcm.Length / 2];
            Buffer.BlockCopy(pcm.Buffer, pcm.Offset, samples, 0, samples.Length * 2);
            return new DecodedSoundFrame(samples, raw.TimeStamp);
        }
        IReferencedBytes data = raw.UndecodedRefData;
        if (raw is Gardalor.Frames.Video.RawMJPEGFrame && data != null && data.Length > 0)
            return new DecodedPicture(DecodeJpeg(data, raw.TimeStamp));
        return null;
    }

    /// <summary>A JPEG picture as BGR24.</summary>
    public static ImageData DecodeJpeg(IReferencedBytes bytes, DateTime timestamp)
    {
        using (var stream = new MemoryStream(bytes.Buffer, bytes.Offset, bytes.Length, false))
        using (var source = new Bitmap(stream))
        using (var bitmap = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format24bppRgb))
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                int stride = bitmap.Width * 3;
                var pixels = new byte[stride * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * stride, stride);
                return new ImageData(bitmap.Width, bitmap.Height, pixels, timestamp, 24, stride);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}

/// <summary>Converts the bytes of sound frames.</summary>
public interface ISoundFrameConverter : IDisposable
{
    /// <summary>The frame's sound as 16-bit little-endian PCM, or null when its format can't be decoded.</summary>
    IReferencedBytes GetSoundFragment(FrameRef frame);
}

/// <summary>
/// Converts sound frames: decodes them to 16-bit PCM (PCM and G.711 A-law / mu-law here) and encodes that to
/// PCM, G.711 A-law or G.711 mu-law.
/// </summary>
public class SoundFrameConverter : ISoundFrameConverter
{
    public IReferencedBytes GetSoundFragment(FrameRef frame)
    {
        if (frame == null)
            throw new ArgumentNullException("frame");
        short[] pcm = DecodeToPcm(frame.FrameWrapper.Frame);
        return pcm == null ? null : new ReferencedBytes(ToBytes(pcm));
    }

    /// <summary>The frame's sound in the given format, or null when the frame can't be decoded or the format is not a sound format made here.</summary>
    public IReferencedBytes ConvertSoundFragment(FrameRef frame, FrameEncodingFormats format)
    {
        if (frame == null)
            throw new ArgumentNullException("frame");
        short[] pcm = DecodeToPcm(frame.FrameWrapper.Frame);
        if (pcm == null)
            return null;
        byte[] result;
        switch (format)
        {
            case FrameEncodingFormats.PCM:
                result = ToBytes(pcm);
                break;
            case FrameEncodingFormats.G711A:
                result = new byte[pcm.Length];
                for (int i = 0; i < pcm.Length; i++)
                    result[i] = G711.LinearToALaw(pcm[i]);
                break;
            case FrameEncodingFormats.G711U:
                result = new byte[pcm.Length];
                for (int i = 0; i < pcm.Length; i++)
                    result[i] = G711.LinearToMuLaw(pcm[i]);
                break;
            default:
                return null;
        }
        return new ReferencedBytes(result);
    }

    /// <summary>The samples of a sound frame (mono or interleaved), or null for a format that is not decoded here.</summary>
    protected virtual short[] DecodeToPcm(RawFrame frame)
    {
        IReferencedBytes data = frame.UndecodedRefData;
        if (data == null)
            return null;
        byte[] buffer = data.Buffer;
        int offset = data.Offset, length = data.Length;
        var g711a = frame as RawG711AFrame;
        var g711u = frame as RawG711UFrame;
        if (g711a != null || g711u != null)
        {
            var samples = new short[length];
            for (int i = 0; i < length; i++)
                samples[i] = g711a != null ? G711.ALawToLinear(buffer[offset + i]) : G711.MuLawToLinear(buffer[offset + i]);
            return samples;
        }
        var pcmFrame = frame as RawPCMFrame;
        if (pcmFrame == null)
            return null;
        if (pcmFrame.BitsPerSample == 8)
        {
            var samples = new short[length];
            for (int i = 0; i < length; i++)
                samples[i] = (short)((buffer[offset + i] - 128) << 8);
            return samples;
        }
        if (pcmFrame.BitsPerSample != 16)
            return null;
        bool bigEndian = pcmFrame.BitOrder == GBitOrder.BigEndian;
        var result = new short[length / 2];
        for (int i = 0; i < result.Length; i++)
        {
            byte first = buffer[offset + 2 * i], second = buffer[offset + 2 * i + 1];
            result[i] = bigEndian ? (short)((first << 8) | second) : (short)((second << 8) | first);
        }
        return result;
    }

    private static byte[] ToBytes(short[] pcm)
    {
        var bytes = new byte[pcm.Length * 2];
        Buffer.BlockCopy(pcm, 0, bytes, 0, bytes.Length);
        if (!BitConverter.IsLittleEndian)
        {
            for (int i = 0; i < bytes.Length; i += 2)
            {
                byte b = bytes[i];
                bytes[i] = bytes[i + 1];
                bytes[i + 1] = b;
            }
        }
        return bytes;
    }

    public virtual void Dispose()
    {
    }
}

/// <summary>G.711 companding (ITU-T G.711): 16-bit linear samples to and from A-law and mu-law bytes.</summary>
internal static class G711
{
    private const int Bias = 0x84;
    private const int Clip = 32635;

    public static byte LinearToMuLaw(short sample)
    {
        int s = sample;
        int sign = (s >> 8) & 0x80;
        if (sign != 0)
            s = -s;
        if (s > Clip)
            s = Clip;
        s += Bias;
        int exponent = 7;
        for (int mask = 0x4000; (s & mask) == 0 && exponent > 0; mask >>= 1)
            exponent--;
        int mantissa = (s >> (exponent + 3)) & 0x0F;
        return (byte)~(sign | (exponent << 4) | mantissa);
    }

    public static short MuLawToLinear(byte value)
    {
        int u = ~value & 0xFF;
        int t = ((u & 0x0F) << 3) + Bias;
        t <<= (u & 0x70) >> 4;
        return (short)((u & 0x80) != 0 ? Bias - t : t - Bias);
    }

    public static byte LinearToALaw(short sample)
    {
        int s = sample;
        int sign = (~s >> 8) & 0x80;
        if (sign == 0)
            s = -s;
        if (s > Clip)
            s = Clip;
        int result;
        if (s >= 256)
        {
            int exponent = 7;
            for (int mask = 0x4000; (s & mask) == 0 && exponent > 1; mask >>= 1)
                exponent--;
            int mantissa = (s >> (exponent + 3)) & 0x0F;
            result = (exponent << 4) | mantissa;
        }
        else
        {
            result = s >> 4;
        }
        return (byte)((result | sign) ^ 0x55);
    }

    public static short ALawToLinear(byte value)
    {
        int a = value ^ 0x55;
        int t = (a & 0x0F) << 4;
        int segment = (a & 0x70) >> 4;
        if (segment == 0)
            t += 8;
        else if (segment == 1)
            t += 0x108;
        else
            t = (t + 0x108) << (segment - 1);
        return (short)((a & 0x80) != 0 ? t : -t);
    }
}
