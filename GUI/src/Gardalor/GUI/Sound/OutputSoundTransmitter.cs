using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices.OutputSoundCodecs;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI.Sound
{
    /// <summary>
    /// The computer's microphone sent to a camera's speaker (the camera editor's sound-output test): the camera's
    /// output codec comes from its device type; the microphone (GUIcommon.SoundCaptureDevicePreferredId, else the
    /// system's default) is read through the system's wave-in API as 16-bit mono PCM at the codec's rate, encoded
    /// to the codec (PCM, G.711 A-law or mu-law) and sent through the live channel's camera service.
    /// Where the system has no wave-in (Mono on Linux) the start fails with that error.
    /// </summary>
    public class OutputSoundTransmitter
    {
        private const int BufferMs = 100;
        private const int BuffersCount = 4;

        private Guid _channelId;
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private RealTimeCameraChannel _channel;
        private OutputSoundCodec _codec;
        private Thread _thread;
        private volatile bool _stop;

        private OutputSoundTransmitter(Guid channelId, IFrameDecodingService frameDecodingService, IRtChannelsProvider rtChannelsProvider)
        {
            _channelId = channelId;
            _frameDecodingService = frameDecodingService;
            _rtChannelsProvider = rtChannelsProvider;
        }

        /// <summary>A transmitter for the channel that Reintialize gets (the older camera editor keeps one for its channels).</summary>
        public OutputSoundTransmitter(IFrameDecodingService frameDecodingService, IServerForChannelResolver serverForChannelResolver,
            IRtChannelsProvider rtChannelsProvider)
            : this(Guid.Empty, frameDecodingService, rtChannelsProvider)
        {
        }

        public static OutputSoundTransmitter CreateOutputSoundTransmitter(Guid channelId, IFrameDecodingService frameDecodingService,
            IServerForChannelResolver serverForChannelResolver, IRtChannelsProvider rtChannelsProvider)
        {
            return new OutputSoundTransmitter(channelId, frameDecodingService, rtChannelsProvider);
        }

        /// <summary>Finds the camera's live channel (the given one, else the provider's) and the codec that its speaker takes.</summary>
        public void Reintialize(SecChannel channel, RealTimeCameraChannel rtChannel, bool isRestart, bool isAlternative)
        {
            _channelId = channel.Id;
            _channel = rtChannel ?? _rtChannelsProvider.GetRealTimeCameraChannel(channel.Id);
            if (_channel == null)
                throw new GardalorException("No live channel for " + channel.Id);
            DevType_RegInfo devType;
            CameraServiceFactory.GetInstance().DevTypes.TryGetValue(channel.DevTypeId, out devType);
            _codec = devType == null ? null
                : devType.SupportedOutputSoundCodec ?? devType.GetOutputSoundCodec?.Invoke(channel.ExtractConnectionParameters());
            if (!(_codec is PCMOutputSoundCodec || _codec is G711AOutputSoundCodec || _codec is G711UOutputSoundCodec))
                throw new GardalorException("The camera's sound output codec is not sent from here: " + (_codec == null ? "none" : _codec.GetType().Name));
        }

        public void StartTransmitSound()
        {
            if (_channel == null || _codec == null || _thread != null)
                return;
            _stop = false;
            _thread = new Thread(Transmit) { IsBackground = true, Name = "Output sound " + _channelId };
            _thread.Start();
        }

        public void StopTransmitSound()
        {
            _stop = true;
            _thread?.Join(2000);
            _thread = null;
        }

        private void Transmit()
        {
            int rate = _codec.SamplesRate > 0 ? _codec.SamplesRate : 8000;
            var format = new WaveFormat { FormatTag = 1, Channels = 1, SamplesPerSec = rate, BitsPerSample = 16, BlockAlign = 2, AvgBytesPerSec = rate * 2 };
            IntPtr device = IntPtr.Zero;
            var buffers = new List<GCHandle>();
            var headers = new List<IntPtr>();
            try
            {
                Check(waveInOpen(out device, PreferredDevice(), ref format, IntPtr.Zero, IntPtr.Zero, 0));
                int size = rate * 2 * BufferMs / 1000;
                for (int i = 0; i < BuffersCount; i++)
                {
                    var buffer = GCHandle.Alloc(new byte[size], GCHandleType.Pinned);
                    var header = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WaveHeader)));
                    Marshal.StructureToPtr(new WaveHeader { Data = buffer.AddrOfPinnedObject(), BufferLength = size }, header, false);
                    buffers.Add(buffer);
                    headers.Add(header);
                    Check(waveInPrepareHeader(device, header, Marshal.SizeOf(typeof(WaveHeader))));
                    Check(waveInAddBuffer(device, header, Marshal.SizeOf(typeof(WaveHeader))));
                }
                Check(waveInStart(device));
                int next = 0;
                while (!_stop)
                {
                    var header = (WaveHeader)Marshal.PtrToStructure(headers[next], typeof(WaveHeader));
                    if ((header.Flags & WhdrDone) == 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    var pcm = new byte[header.BytesRecorded];
                    Marshal.Copy(header.Data, pcm, 0, pcm.Length);
                    Send(pcm, rate);
                    Check(waveInAddBuffer(device, headers[next], Marshal.SizeOf(typeof(WaveHeader))));
                    next = (next + 1) % BuffersCount;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Sound to the camera of channel " + _channelId);
            }
            finally
            {
                if (device != IntPtr.Zero)
                {
                    waveInReset(device);
                    foreach (var header in headers)
                        waveInUnprepareHeader(device, header, Marshal.SizeOf(typeof(WaveHeader)));
                    waveInClose(device);
                }
                headers.ForEach(Marshal.FreeHGlobal);
                buffers.ForEach(b => b.Free());
            }
        }

        /// <summary>A portion of the microphone's PCM, in the camera's codec, to the camera.</summary>
        private void Send(byte[] pcm, int rate)
        {
            var pcmFrame = new RawPCMFrame(new ReferencedBytes(pcm), rate, 16, 1, GBitOrder.LittleEndian);
            RawSoundFrame frame = pcmFrame;
            if (!(_codec is PCMOutputSoundCodec))
            {
                bool aLaw = _codec is G711AOutputSoundCodec;
                var converter = _frameDecodingService.CreateSoundFrameConverter();
                var encoded = converter.ConvertSoundFragment(new FrameRef(RawFrameWrapper.CreateFromRawFrame(pcmFrame), _channelId),
                    aLaw ? FrameEncodingFormats.G711A : FrameEncodingFormats.G711U);
                frame = aLaw ? (RawSoundFrame)new RawG711AFrameEx(encoded, rate) : new RawG711UFrame(encoded);
            }
            _channel.CameraService.SendSound(frame);
        }

        /// <summary>
        /// The wave-in number of the preferred capture device, else the default (-1): wave-in names its devices by
        /// the first 31 characters of the name that DirectSound lists them under.
        /// </summary>
        private static int PreferredDevice()
        {
            var id = GUIcommon.SoundCaptureDevicePreferredId;
            var preferred = SoundCapturer.GetAvailableDevices().FirstOrDefault(d => d.DriverGuid != Guid.Empty && d.DriverGuid == id);
            if (preferred == null)
                return -1;
            int count = waveInGetNumDevs();
            for (int i = 0; i < count; i++)
            {
                var caps = new WaveInCaps();
                if (waveInGetDevCaps(i, ref caps, Marshal.SizeOf(typeof(WaveInCaps))) == 0 && !string.IsNullOrEmpty(caps.Name)
                    && preferred.Description.StartsWith(caps.Name, StringComparison.Ordinal))
                    return i;
            }
            return -1;
        }

        private static void Check(int result)
        {
            if (result != 0)
                throw new GardalorException("Wave-in error " + result);
        }

        private const int WhdrDone = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WaveInCaps
        {
            public short ManufacturerId;
            public short ProductId;
            public int DriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Name;
            public int Formats;
            public short Channels;
            public short Reserved;
        }

        [DllImport("winmm.dll")]
        private static extern int waveInGetNumDevs();

        [DllImport("winmm.dll", EntryPoint = "waveInGetDevCapsW", CharSet = CharSet.Unicode)]
        private static extern int waveInGetDevCaps(int deviceId, ref WaveInCaps caps, int size);

        [DllImport("winmm.dll")]
        private static extern int waveInOpen(out IntPtr handle, int deviceId, ref WaveFormat format, IntPtr callback, IntPtr instance, int flags);

        [DllImport("winmm.dll")]
        private static extern int waveInPrepareHeader(IntPtr handle, IntPtr header, int size);

        [DllImport("winmm.dll")]
        private static extern int waveInUnprepareHeader(IntPtr handle, IntPtr header, int size);

        [DllImport("winmm.dll")]
        private static extern int waveInAddBuffer(IntPtr handle, IntPtr header, int size);

        [DllImport("winmm.dll")]
        private static extern int waveInStart(IntPtr handle);

        [DllImport("winmm.dll")]
        private static extern int waveInReset(IntPtr handle);

        [DllImport("winmm.dll")]
        private static extern int waveInClose(IntPtr handle);
    }
}
