// STAND-IN for an IP camera (no camera can be had here): a device-type plug-in that the main server's plug-in host loads
// from its Plugins folder. It registers the device type "StandIn / Picture camera" (its id below) with an MJPEG stream,
// and its camera service (a 060 CameraServiceProvider) gives the main and alternative video streams JPEG frames, 10 a
// second, made from the channel's address (SecChannel.Ip):
//   - a .h264 file (H.264 Annex B, one slice a picture): its pictures in turn, over and over, as H.264 frames; a key
//     frame's SPS and PPS in its SpecInitData (as recorded frames hand them);
//   - a folder or a .jpg file: the folder's JPEG files in turn (the file over and over);
//   - "color:RRGGBB": a picture of that colour, with a little noise;
//   - "cover": a dark, flat picture (a covered lens);
//   - anything else (empty too): a grey picture with a bright square that moves across it.
// Its outputs are in StandInOutputs.cs; its inputs change their level when SetInput is called (a hand on the camera's
// input), and the camera reports it as a camera does (InputSignalLevelChangedDeviceEvent).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.Frames;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Events;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;

namespace StandInCamera
{
    [Guid("4d3c2b1a-6f5e-4a7b-8c9d-0e1f2a3b4c5d")]
    public class StandInCameraPlugin : IPlugin
    {
        /// <summary>The device type of the stand-in camera (SecChannel.DevTypeId of its channels).</summary>
        public static readonly Guid DeviceTypeId = new Guid("5a6d7e10-3c2b-4f8e-9d01-7a2b3c4d5e6f");

        public Guid Id => GetType().GUID;

        public string Name => "Stand-in camera";

        public string Manufacturer => "StandIn";

        public void Initialize(IPluginHost host)
        {
            host.RegisterDevType(new DevType_RegInfo
            {
                DeviceTypeGuid = DeviceTypeId,
                DevTypeBrandName = "StandIn",
                DevTypeModelName = "Picture camera",
                GetCameraService = (connection, streams) => new StandInCameraService(connection),
            });
            host.RegisterMediaStreamInfo(new MediaStream_RegInfo
            {
                DeviceTypeGuid = DeviceTypeId,
                StreamFormat = VideoStreamFormats.MJPEG,
                Capabilities = new MediaStream_Capabilities { SupportedStreamTypes = ChannelStreamTypes.MainVideo | ChannelStreamTypes.AlternativeVideo },
            });
            host.RegisterMediaStreamInfo(new MediaStream_RegInfo
            {
                DeviceTypeGuid = DeviceTypeId,
                StreamFormat = VideoStreamFormats.H264,
                Capabilities = new MediaStream_Capabilities { SupportedStreamTypes = ChannelStreamTypes.MainVideo | ChannelStreamTypes.AlternativeVideo },
            });
        }
    }

    /// <summary>The camera of a channel: its two video streams, its outputs (StandInOutputs.cs) and its inputs.</summary>
    public class StandInCameraService : CameraServiceProvider
    {
        public StandInCameraService(ConnectionParameters connection)
        {
            AddSubStream(ChannelStreamTypes.MainVideo, new PictureStream(connection.Address, 320, 240));
            AddSubStream(ChannelStreamTypes.AlternativeVideo, new PictureStream(connection.Address, 160, 120));
            AddSubStream(ChannelStreamTypes.IO, new OutputsStream(rawEvent => OnNewEvent(new NewEventEventArgs(rawEvent))));
        }

        /// <summary>The input's new level, reported as the camera's event.</summary>
        public void SetInput(int portId, bool level) => OnNewEvent(new NewEventEventArgs(new InputSignalLevelChangedDeviceEvent(portId, level ? 1 : 0)));

        public override IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state)
        {
            var result = new Done(state);
            callback?.Invoke(result);
            return result;
        }

        public override DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult) => new DeviceCapabilities("stand-in");

        /// <summary>The stand-in camera has no speaker.</summary>
        public override void SendSound(Gardalor.Frames.Sound.RawSoundFrame frame)
        {
        }

        private sealed class Done : IAsyncResult
        {
            public Done(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

            public bool CompletedSynchronously => true;

            public bool IsCompleted => true;
        }
    }

    /// <summary>A stream of JPEG (or H.264) frames made from the channel's address, 10 a second.</summary>
    public class PictureStream : SubStream
    {
        private const int FrameIntervalMs = 100;
        private readonly string _address;
        private readonly int _width;
        private readonly int _height;
        private readonly Random _random = new Random(1);
        private volatile bool _closed;
        private int _frameNumber;
        private List<RawFrame> _h264Frames;

        public PictureStream(string address, int width, int height)
            : base(new RealTimeFrameGrabber())
        {
            _address = address ?? string.Empty;
            _width = width;
            _height = height;
        }

        /// <summary>A picture camera's stream never ends by itself: a closed stream is connected again (SubStream.Stop ends it).</summary>
        protected override bool IsEndOfStream => false;

        protected override bool IsDeviceConnected() => true;

        protected override void Connect() => _closed = false;

        protected override void StartStreaming()
        {
            while (!_closed)
            {
                OnFrame(_address.EndsWith(".h264", StringComparison.OrdinalIgnoreCase) ? NextH264() : new RawMJPEGFrame(new ReferencedBytes(NextJpeg())) { TimeStamp = DateTime.UtcNow });
                Thread.Sleep(FrameIntervalMs);
            }
        }

        protected override void WaitMs(int milliseconds) => Thread.Sleep(milliseconds);

        protected override void SendFinAck()
        {
        }

        protected override void Close() => _closed = true;

        protected override void Disconnect()
        {
        }

        /// <summary>The next frame's JPEG bytes.</summary>
        public byte[] NextJpeg()
        {
            int number = _frameNumber++;
            if (Directory.Exists(_address))
            {
                var files = Directory.GetFiles(_address).Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal).ToList();
                if (files.Count > 0)
                    return File.ReadAllBytes(files[number % files.Count]);
            }
            if (File.Exists(_address))
                return File.ReadAllBytes(_address);
            if (_address.StartsWith("color:", StringComparison.OrdinalIgnoreCase))
            {
                int rgb = Convert.ToInt32(_address.Substring(6), 16);
                return Encode((x, y) => Noisy(Color.FromArgb((rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255)));
            }
            if (string.Equals(_address, "cover", StringComparison.OrdinalIgnoreCase))
                return Encode((x, y) => Color.FromArgb(12, 12, 12));
            int side = _height / 4, left = (number * 8) % (_width - side), top = _height / 2 - side / 2;
            return Encode((x, y) => x >= left && x < left + side && y >= top && y < top + side ? Color.White : Color.FromArgb(96, 96, 96));
        }

        /// <summary>The file's next picture as an H.264 frame (a copy: each frame's bytes go their own way).</summary>
        private RawFrame NextH264()
        {
            if (_h264Frames == null)
                _h264Frames = ReadH264(File.ReadAllBytes(_address));
            var frame = _h264Frames[_frameNumber++ % _h264Frames.Count];
            var data = frame.UndecodedRefData;
            var bytes = new byte[data.Length];
            Buffer.BlockCopy(data.Buffer, data.Offset, bytes, 0, bytes.Length);
            var key = frame as RawH264IFrame;
            RawFrame copy = key != null ? new RawH264IFrame(new ReferencedBytes(bytes), key.SpecInitData) : (RawFrame)new RawH264PFrame(new ReferencedBytes(bytes));
            copy.TimeStamp = DateTime.UtcNow;
            return copy;
        }

        /// <summary>The pictures of an Annex B stream: each slice with the units before it; SPS and PPS go to the key frame's SpecInitData.</summary>
        private static List<RawFrame> ReadH264(byte[] stream)
        {
            var starts = new List<int>();
            for (int i = 0; i + 2 < stream.Length; i++)
            {
                if (stream[i] == 0 && stream[i + 1] == 0 && stream[i + 2] == 1)
                    starts.Add(i + 3);
            }
            var frames = new List<RawFrame>();
            var spec = new MemoryStream();
            var units = new MemoryStream();
            for (int k = 0; k < starts.Count; k++)
            {
                int end = k + 1 < starts.Count ? starts[k + 1] - 3 : stream.Length;
                while (end > starts[k] && stream[end - 1] == 0)
                    end--;
                int type = stream[starts[k]] & 0x1F;
                var target = type == 7 || type == 8 ? spec : units;
                target.Write(new byte[] { 0, 0, 0, 1 }, 0, 4);
                target.Write(stream, starts[k], end - starts[k]);
                if (type != 1 && type != 5)
                    continue;
                var data = new ReferencedBytes(units.ToArray());
                frames.Add(type == 5 ? new RawH264IFrame(data, spec.ToArray()) : (RawFrame)new RawH264PFrame(data));
                units.SetLength(0);
                if (type == 5)
                    spec.SetLength(0);
            }
            if (frames.Count == 0)
                throw new InvalidDataException("No H.264 picture in " + stream.Length + " bytes");
            return frames;
        }

        private Color Noisy(Color color)
        {
            int n = _random.Next(-6, 7);
            return Color.FromArgb(Clamp(color.R + n), Clamp(color.G + n), Clamp(color.B + n));
        }

        private static int Clamp(int value) => value < 0 ? 0 : value > 255 ? 255 : value;

        private byte[] Encode(Func<int, int, Color> pixel)
        {
            using (var bitmap = new Bitmap(_width, _height, PixelFormat.Format24bppRgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                var row = new byte[data.Stride];
                for (int y = 0; y < _height; y++)
                {
                    for (int x = 0; x < _width; x++)
                    {
                        var c = pixel(x, y);
                        row[x * 3] = c.B;
                        row[x * 3 + 1] = c.G;
                        row[x * 3 + 2] = c.R;
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
                bitmap.UnlockBits(data);
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    return stream.ToArray();
                }
            }
        }
    }
}
