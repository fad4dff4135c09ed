using System;
using System.Runtime.InteropServices;
using Gardalor.Decoders.PlatformInvoke;
using Gardalor.Frames.Sound;

namespace Gardalor.Sound
{
    /// <summary>
    /// A decoder of the sound frames of one stream to 16-bit PCM, as the decoder service hands it out
    /// (IDecoderService.CreateSoundDecoderFromFrame): the speech codecs over the IPP speech decoder, MPEG audio over
    /// the IPP MP3 decoder, AAC (plain or RTP) over the IPP AAC decoder.
    /// </summary>
    public abstract class SoundDecoder : IDisposable
    {
        public int Channels { get; protected set; }

        public int SamplesPerSecond { get; protected set; }

        public int BitsPerSample
        {
            get { return 16; }
        }

        /// <summary>Whether frames of this kind go to this decoder.</summary>
        public abstract bool CanDecode(RawSoundFrame frame);

        /// <summary>The frame's samples, 16-bit little-endian (interleaved when there are several channels); null when it can't be decoded.</summary>
        public abstract byte[] Decode(RawSoundFrame frame);

        public abstract void Dispose();

        /// <summary>The decoder for the frame's format, or null when no decoder here takes it.</summary>
        internal static SoundDecoder Create(RawSoundFrame frame)
        {
            if (frame is RawMPEGAudioFrame)
                return Mp3Decoder.Create();
            if (frame is RawAACFrame || frame is RawRTPAACFrame)
                return AacDecoder.Create(frame);
            GStandart standard;
            if (!TryGetStandard(frame, out standard))
                return null;
            var g726 = frame as RawG726Frame;
            return SpeechDecoder.Create(standard, frame.SamplesPerSecond, g726 != null ? g726.Bitrate : 0, g726 != null ? g726.BitOrder : GBitOrder.LittleEndian);
        }

        internal static bool TryGetStandard(RawSoundFrame frame, out GStandart standard)
        {
            standard = GStandart.G711A;
            if (frame is RawG711AFrame || frame is RawG711AFrameEx)
                standard = GStandart.G711A;
            else if (frame is RawG711UFrame || frame is RawG711UFrameEx)
                standard = GStandart.G711U;
            else if (frame is RawG726Frame)
                standard = GStandart.G726;
            else if (frame is RawG729AFrame)
                standard = GStandart.G729A;
            else if (frame is RawG7221Frame)
                standard = GStandart.G7221;
            else if (frame is RawGSMAMRFrame)
                standard = GStandart.GSMAMR;
            else
                return false;
            return true;
        }

        protected static byte[] Copy(IntPtr data, int length)
        {
            var result = new byte[length];
            if (length > 0)
                Marshal.Copy(data, result, 0, length);
            return result;
        }

        protected delegate int NativeCall(IntPtr data, int length);

        /// <summary>Pins the frame's bytes for the native decoder.</summary>
        protected static int WithFrameBytes(RawSoundFrame frame, NativeCall call)
        {
            IReferencedBytes bytes = frame.UndecodedRefData;
            var pin = GCHandle.Alloc(bytes.Buffer, GCHandleType.Pinned);
            try
            {
                return call(IntPtr.Add(pin.AddrOfPinnedObject(), bytes.Offset), bytes.Length);
            }
            finally
            {
                pin.Free();
            }
        }

        private sealed class SpeechDecoder : SoundDecoder
        {
            private readonly GStandart _standard;
            private IntPtr _handle;

            private SpeechDecoder(GStandart standard, IntPtr handle, int samplesPerSecond)
            {
                _standard = standard;
                _handle = handle;
                Channels = 1;
                SamplesPerSecond = samplesPerSecond;
            }

            public static SoundDecoder Create(GStandart standard, int samplesPerSecond, int compression, GBitOrder bitOrder)
            {
                int rate = samplesPerSecond > 0 ? samplesPerSecond : 8000;
                IntPtr handle = IppSpeechDecoderNative.decoder_init(standard, rate, compression, bitOrder);
                return handle == IntPtr.Zero ? null : new SpeechDecoder(standard, handle, rate);
            }

            public override bool CanDecode(RawSoundFrame frame)
            {
                GStandart standard;
                return TryGetStandard(frame, out standard) && standard == _standard;
            }

            public override byte[] Decode(RawSoundFrame frame)
            {
                IntPtr output = IntPtr.Zero;
                int outputLength = 0;
                int result = WithFrameBytes(frame, (data, length) => IppSpeechDecoderNative.decoder_getframe(_handle, data, length, out output, out outputLength));
                return result == 0 ? Copy(output, outputLength) : null;
            }

            public override void Dispose()
            {
                if (_handle != IntPtr.Zero)
                    IppSpeechDecoderNative.decoder_finalize(_handle);
                _handle = IntPtr.Zero;
            }
        }

        private sealed class Mp3Decoder : SoundDecoder
        {
            private IntPtr _handle;

            private Mp3Decoder(IntPtr handle)
            {
                _handle = handle;
            }

            public static SoundDecoder Create()
            {
                IntPtr handle = IppMp3DecoderNative.decoder_init();
                return handle == IntPtr.Zero ? null : new Mp3Decoder(handle);
            }

            public override bool CanDecode(RawSoundFrame frame)
            {
                return frame is RawMPEGAudioFrame;
            }

            public override byte[] Decode(RawSoundFrame frame)
            {
                IntPtr output = IntPtr.Zero;
                int outputLength = 0, channels = 0, bits = 0, frequency = 0;
                int result = WithFrameBytes(frame, (data, length) =>
                    IppMp3DecoderNative.decoder_getframe(_handle, data, length, out output, out outputLength, out channels, out bits, out frequency));
                if (result != 0)
                    return null;
                Channels = channels;
                SamplesPerSecond = frequency;
                return Copy(output, outputLength);
            }

            public override void Dispose()
            {
                if (_handle != IntPtr.Zero)
                    IppMp3DecoderNative.decoder_finalize(_handle);
                _handle = IntPtr.Zero;
            }
        }

        private sealed class AacDecoder : SoundDecoder
        {
            private readonly AACSDPFields _rtp;
            private IntPtr _handle;

            private AacDecoder(IntPtr handle, AACFormat format, AACSDPFields rtp)
            {
                _handle = handle;
                _rtp = rtp;
                Channels = format.Channels;
                SamplesPerSecond = format.SamplesPerSecond;
            }

            /// <summary>The format of a plain frame is its own; that of an RTP frame comes from its configuration.</summary>
            public static SoundDecoder Create(RawSoundFrame frame)
            {
                var format = new AACFormat();
                AACSDPFields rtp = null;
                var rtpFrame = frame as RawRTPAACFrame;
                if (rtpFrame != null)
                {
                    IppAacNative.decoder_config_to_format(format, rtpFrame.Config);
                    rtp = new AACSDPFields { SizeLength = rtpFrame.SizeLength, IndexLength = rtpFrame.IndexLength, IndexDeltaLength = rtpFrame.IndexDeltaLength };
                }
                else
                {
                    format.Profile = (int)((RawAACFrame)frame).Profile;
                    format.SamplesPerSecond = frame.SamplesPerSecond;
                    format.Channels = frame.Channels;
                }
                IntPtr handle = IppAacNative.decoder_init(format);
                return handle == IntPtr.Zero ? null : new AacDecoder(handle, format, rtp);
            }

            public override bool CanDecode(RawSoundFrame frame)
            {
                return _rtp != null ? frame is RawRTPAACFrame : frame is RawAACFrame;
            }

            public override byte[] Decode(RawSoundFrame frame)
            {
                IntPtr output = IntPtr.Zero;
                int outputLength = 0;
                int result = WithFrameBytes(frame, (data, length) =>
                {
                    int offset = 0;
                    if (_rtp != null && IppAacNative.decoder_parse_rtp(data, length, out offset, out length, _rtp) != 0)
                        return -1;
                    return IppAacNative.decoder_getframe(_handle, data + offset, length, out output, out outputLength);
                });
                return result == 0 ? Copy(output, outputLength) : null;
            }

            public override void Dispose()
            {
                if (_handle != IntPtr.Zero)
                    IppAacNative.decoder_finalize(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }
}
