using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.Frames.Video;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;

namespace TalroRel.FrameEncoders
{
    /// <summary>What a shared encoder is kept for: its size level and the stream it reads.</summary>
    public class EncoderSettings : IEquatable<EncoderSettings>
    {
        public EncoderSettings(ResolutionTypes resolutionType, StreamTypes streamType)
        {
            ResolutionType = resolutionType;
            StreamType = streamType;
        }

        public ResolutionTypes ResolutionType { get; private set; }

        public StreamTypes StreamType { get; private set; }

        public bool Equals(EncoderSettings other)
        {
            return other != null && other.ResolutionType == ResolutionType && other.StreamType == StreamType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EncoderSettings);
        }

        public override int GetHashCode()
        {
            return (int)ResolutionType * 31 + (int)StreamType;
        }
    }

    /// <summary>
    /// Transcodes a channel's video into JPEG frames for the gateway's clients. The frames come from VideoQueue
    /// (filled by the subclass: a live channel, or archive frames), are decoded (MJPEG with GDI+, H.264 with the
    /// decoder service's McLibav decoder), turned by RotationMode, scaled to fit ResolutionX x ResolutionY (never up) and encoded
    /// as JPEG; each subscribed queue gets the frames at its own frame rate, under the encoder's overall limit.
    /// An MJPEG frame that needs no scaling or turning is passed on as it came when allowOriginalMjpeg is set.
    /// Until a key frame arrives (WaitForIFrame) nothing is decoded; with OnlyIFrames only key frames are.
    /// </summary>
    public abstract class FrameEncoder : IDisposable
    {
        private const long JpegQuality = 75;

        private class Subscriber
        {
            public DependentAndSoundFrameQueue Queue;
            public int Fps;
            public DateTime LastSentUtc = DateTime.MinValue;
        }

        private readonly IFrameDecodingService _frameDecodingService;
        private readonly int _globalFpsLimit;
        private readonly bool _allowOriginalMjpeg;
        private readonly Dictionary<Guid, Subscriber> _subscribers = new Dictionary<Guid, Subscriber>();
        private readonly VideoFrameDecoder _h264Decoder = new VideoFrameDecoder(new DecoderService());
        private readonly DependentFrameQueue _videoQueue;
        private Thread _thread;
        private volatile bool _disposed;
        private DateTime _lastEncodedUtc = DateTime.MinValue;
        private bool _unsupportedLogged;

        protected FrameEncoder(IFrameDecodingService frameDecodingService, int resolutionX, int resolutionY, int globalFpsLimit,
            bool usePFrames, bool allowOriginalMjpeg, RotationModes rotationMode, bool minQueueSize)
        {
            _frameDecodingService = frameDecodingService;
            ResolutionX = resolutionX;
            ResolutionY = resolutionY;
            _globalFpsLimit = globalFpsLimit;
            _allowOriginalMjpeg = allowOriginalMjpeg;
            RotationMode = rotationMode;
            OnlyIFrames = !usePFrames;
            WaitForIFrame = true;
            Id = Guid.NewGuid();
            _videoQueue = new DependentFrameQueue(minQueueSize ? 1 : 25, 5000, false);
        }

        public Guid Id { get; private set; }

        public int ResolutionX { get; set; }

        public int ResolutionY { get; set; }

        /// <summary>The size of the source's frames, 0 until one is decoded.</summary>
        public int OriginalResolutionX { get; private set; }

        public int OriginalResolutionY { get; private set; }

        public RotationModes RotationMode { get; set; }

        public bool OnlyIFrames { get; set; }

        public bool WaitForIFrame { get; set; }

        public virtual bool IsAlive
        {
            get { return !_disposed; }
        }

        public int CountSubscribers
        {
            get { lock (_subscribers) return _subscribers.Count; }
        }

        /// <summary>The frames to encode, as the subclass's source fills them.</summary>
        protected DependentFrameQueue VideoQueue
        {
            get { return _videoQueue; }
        }

        /// <summary>The encoded frames go to the queue, at most fps a second (0: as many as come); the first subscriber starts the encoder.</summary>
        public void AttachFrameQueue(Guid queueId, DependentAndSoundFrameQueue queue, int fps, bool fullscreen)
        {
            bool start;
            lock (_subscribers)
            {
                _subscribers[queueId] = new Subscriber { Queue = queue, Fps = fps };
                start = _thread == null;
                if (start)
                    _thread = new Thread(Run) { IsBackground = true, Name = "FrameEncoder " + Id };
            }
            if (start)
            {
                PrepareFrameEncoder();
                _thread.Start();
            }
        }

        public void DetachFrameQueue(Guid queueId)
        {
            lock (_subscribers)
                _subscribers.Remove(queueId);
        }

        /// <summary>How many frames a client's queue holds: one for a PTZ camera (no lag while steering), else two seconds' worth.</summary>
        public static int GetCameraQueueMaxSize(bool isPtz, int fps, int seconds)
        {
            if (isPtz)
                return 1;
            return Math.Max(2, (fps > 0 ? fps : 10) * Math.Max(1, seconds) * 2);
        }

        /// <summary>Connects the encoder to its source.</summary>
        protected abstract void PrepareFrameEncoder();

        /// <summary>The next frame to encode, or null when none came in time.</summary>
        protected abstract FrameRef GetFrameFromActiveQueue();

        private void Run()
        {
            while (!_disposed)
            {
                try
                {
                    using (var frame = GetFrameFromActiveQueue())
                    {
                        if (frame != null)
                            Encode(frame);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "FrameEncoder " + Id);
                }
            }
            // The decoder is made and used on this thread only.
            _h264Decoder.Dispose();
        }

        private void Encode(FrameRef frame)
        {
            var wrapper = frame.FrameWrapper;
            if (!wrapper.IsVideoFrame())
                return;
            bool key = wrapper.IsIFrame();
            if (WaitForIFrame && !key)
                return;
            WaitForIFrame = false;
            if (OnlyIFrames && !key)
                return;
            var now = DateTime.UtcNow;
            if (_globalFpsLimit > 0 && (now - _lastEncodedUtc).TotalMilliseconds < 1000.0 / _globalFpsLimit)
                return;
            var due = GetDueSubscribers(now);
            bool h264 = wrapper.IsH264();
            if (due.Count == 0 && !h264)
                return;

            byte[] jpeg = EncodeJpeg(wrapper);
            if (jpeg == null || due.Count == 0)
                return;
            _lastEncodedUtc = now;
            var encoded = new RawMJPEGFrame(new ReferencedBytes(jpeg)) { TimeStamp = wrapper.TimeStamp };
            using (var result = new FrameRef(RawFrameWrapper.CreateFromRawFrame(encoded), Id))
            {
                foreach (var subscriber in due)
                {
                    subscriber.LastSentUtc = now;
                    subscriber.Queue.Enqueue(result.GetCopy());
                }
            }
        }

        private List<Subscriber> GetDueSubscribers(DateTime now)
        {
            lock (_subscribers)
                return _subscribers.Values.Where(s => s.Fps <= 0 || (now - s.LastSentUtc).TotalMilliseconds >= 1000.0 / s.Fps).ToList();
        }

        private byte[] EncodeJpeg(RawFrameWrapper wrapper)
        {
            var data = wrapper.UndecodedRefData;
            if (wrapper.IsMjpeg())
            {
                using (var source = new Bitmap(new MemoryStream(data.Buffer, data.Offset, data.Length)))
                {
                    SetOriginalSize(source.Width, source.Height);
                    if (_allowOriginalMjpeg && RotationMode == RotationModes.None && source.Width <= ResolutionX && source.Height <= ResolutionY)
                    {
                        var original = new byte[data.Length];
                        Buffer.BlockCopy(data.Buffer, data.Offset, original, 0, data.Length);
                        return original;
                    }
                    return Transform(source);
                }
            }
            if (wrapper.IsH264())
            {
                // The key frames' parameter sets come in SpecInitData or in front of their data; a decoder that
                // holds its pictures back (B-frames) gives this frame's picture with a later one.
                var picture = _h264Decoder.Decode(wrapper.Frame);
                if (picture == null)
                    return null;
                SetOriginalSize(picture.Width, picture.Height);
                using (var source = ImageDataProcessor.ToBitmap(picture))
                    return Transform(source);
            }
            if (!_unsupportedLogged)
            {
                _unsupportedLogged = true;
                Logger.LogError("FrameEncoder " + Id + ": no decoder for " + wrapper.EncodingFormat);
            }
            return null;
        }

        private void SetOriginalSize(int width, int height)
        {
            OriginalResolutionX = width;
            OriginalResolutionY = height;
        }

        /// <summary>Turned, scaled to fit the target size (keeping the proportions, never up), as JPEG.</summary>
        private byte[] Transform(Bitmap source)
        {
            using (var turned = (Bitmap)source.Clone())
            {
                switch (RotationMode)
                {
                    case RotationModes.By90ClockwiseDegree:
                        turned.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case RotationModes.By90AntiClockwiseDegree:
                        turned.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                    case RotationModes.By180Degree:
                        turned.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                }
                double scale = Math.Min(1.0, Math.Min(ResolutionX > 0 ? (double)ResolutionX / turned.Width : 1, ResolutionY > 0 ? (double)ResolutionY / turned.Height : 1));
                int width = Math.Max(1, (int)(turned.Width * scale)), height = Math.Max(1, (int)(turned.Height * scale));
                using (var scaled = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    using (var graphics = Graphics.FromImage(scaled))
                        graphics.DrawImage(turned, 0, 0, width, height);
                    using (var output = new MemoryStream())
                    {
                        var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                        var parameters = new EncoderParameters(1);
                        parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
                        scaled.Save(output, codec, parameters);
                        return output.ToArray();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;
            if (!disposing)
                return;
            if (_thread != null && _thread != Thread.CurrentThread)
                _thread.Join(2000);
            _videoQueue.Dispose();
        }
    }

    /// <summary>Encodes archive frames that the request feeds into VideoSourceQueue.</summary>
    public class ArchiveFrameEncoder : FrameEncoder
    {
        public ArchiveFrameEncoder(IFrameDecodingService frameDecodingService, int resolutionX, int resolutionY, int globalFpsLimit,
            bool usePFrames, bool allowOriginalMjpeg, RotationModes rotationMode, bool minQueueSize)
            : base(frameDecodingService, resolutionX, resolutionY, globalFpsLimit, usePFrames, allowOriginalMjpeg, rotationMode, minQueueSize)
        {
        }

        public DependentFrameQueue VideoSourceQueue
        {
            get { return VideoQueue; }
        }

        protected override void PrepareFrameEncoder()
        {
        }

        protected override FrameRef GetFrameFromActiveQueue()
        {
            return VideoQueue.Dequeue(100);
        }
    }
}
