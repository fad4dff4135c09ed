using System;
using System.Collections.Generic;
using System.Threading;
using CommonTools.DataQueue;
using Gardalor.Frames;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.DecodingSystem
{
    /// <summary>What became of a frame that the distributor took from the channel.</summary>
    public enum DecodedFrameStatus
    {
        Success,
        /// <summary>The frame's format is not decoded by this service, or its data is broken.</summary>
        NotDecoded
    }

    /// <summary>A decoded frame handed by a distributor to its subscribers.</summary>
    public interface IRawFrame
    {
        DateTime TimeStamp { get; }
    }

    /// <summary>A decoded sound frame: 16-bit PCM samples.</summary>
    public interface IRawSoundFrame : IRawFrame
    {
        short[] Samples { get; }
    }

    /// <summary>
    /// A decoded picture (BGR24) as the plug-ins' settings host hands it to OnFrameReceivedHandler(width, height,
    /// offset, stride, pixels, bpp): ChannelId, FrameType, TimeStampMs, FrameId.SequenceNumber and
    /// FrameDataType.GetFrameDataType() are read in that order.
    /// </summary>
    public interface IRawBlockedFrame : IRawFrame
    {
        int ChannelId { get; }
        int FrameType { get; }
        int TimeStampMs { get; }
        BlockedFrameId FrameId { get; }
        BlockedFrameDataType FrameDataType { get; }
    }

    /// <summary>The pixels of a decoded picture.</summary>
    public struct BlockedFrameId
    {
        public byte[] SequenceNumber;
    }

    /// <summary>The pixel format of a decoded picture.</summary>
    public struct BlockedFrameDataType
    {
        public int BitsPerPixel;

        public int GetFrameDataType() => BitsPerPixel;
    }

    /// <summary>Decodes a channel's stream on its own thread and hands each decoded frame to its subscribers.</summary>
    public interface IAsyncDistributor
    {
        void AddCpuCallback(Action<DecodedFrameStatus, IRawFrame> callback);

        void DeleteCallback(Action<DecodedFrameStatus, IRawFrame> callback);
    }

    /// <summary>
    /// Attaches a queue to a stream of a channel (IRawFramesProvider), decodes its frames on a worker thread through
    /// the frame decoding service (sound to PCM, MJPEG pictures to BGR24) and calls the subscribers with each.
    /// </summary>
    public class CpuAsyncFrameDistributor : IAsyncDistributor, IDisposable
    {
        private readonly IRawFramesProvider _provider;
        private readonly ChannelStreamTypes _streamType;
        private readonly FrameDecodingService _service;
        private readonly Guid _queueId = Guid.NewGuid();
        private readonly DataQueue<FrameRef> _queue = new DataQueue<FrameRef>(16);
        private readonly List<Action<DecodedFrameStatus, IRawFrame>> _callbacks = new List<Action<DecodedFrameStatus, IRawFrame>>();
        private volatile bool _stopped;

        public CpuAsyncFrameDistributor(FrameDecodingService service, IRawFramesProvider provider, ChannelStreamTypes streamType, FrameDecodingOutput output)
        {
            _service = service;
            _provider = provider;
            _streamType = streamType;
            new Thread(Run) { IsBackground = true, Name = "Decoding " + output.ConsumerId }.Start();
            _provider.AttachFrameQueue(streamType, _queueId, _queue);
        }

        public void AddCpuCallback(Action<DecodedFrameStatus, IRawFrame> callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        public void DeleteCallback(Action<DecodedFrameStatus, IRawFrame> callback)
        {
            lock (_callbacks)
                _callbacks.Remove(callback);
        }

        private void Run()
        {
            using (var converter = _service.CreateSoundFrameConverter())
            {
                while (!_stopped)
                {
                    var frame = _queue.Dequeue(200);
                    if (frame == null)
                        continue;
                    using (frame)
                    {
                        IRawFrame decoded = null;
                        try
                        {
                            decoded = _service.DecodeFrame(frame, converter);
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e, "Decoding a frame of " + _streamType);
                        }
                        Action<DecodedFrameStatus, IRawFrame>[] callbacks;
                        lock (_callbacks)
                            callbacks = _callbacks.ToArray();
                        foreach (var callback in callbacks)
                            callback(decoded != null ? DecodedFrameStatus.Success : DecodedFrameStatus.NotDecoded, decoded);
                    }
                }
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _provider.DetachFrameQueue(_streamType, _queueId);
            _queue.Dispose();
        }
    }

    internal class DecodedSoundFrame : IRawSoundFrame
    {
        public DecodedSoundFrame(short[] samples, DateTime timeStamp)
        {
            Samples = samples;
            TimeStamp = timeStamp;
        }

        public short[] Samples { get; }
        public DateTime TimeStamp { get; }
    }

    internal class DecodedPicture : IRawBlockedFrame
    {
        public DecodedPicture(ImageData image)
        {
            Image = image;
        }

        public ImageData Image { get; }
        public DateTime TimeStamp => Image.Timestamp;
        public int ChannelId => Image.Width;
        public int FrameType => Image.Height;
        public int TimeStampMs => Image.Stride;
        public BlockedFrameId FrameId => new BlockedFrameId { SequenceNumber = Image.Data };
        public BlockedFrameDataType FrameDataType => new BlockedFrameDataType { BitsPerPixel = Image.BitsPerPixel };

    }
}

namespace Gardalor
{
    /// <summary>What a consumer asks of the decoding: its id, the pictures it wants, how many at once.</summary>
    public class FrameDecodingOutput
    {
        public FrameDecodingOutput(Guid consumerId, VideoRequiredTypes requiredTypes, int count)
        {
            ConsumerId = consumerId;
            RequiredTypes = requiredTypes;
            Count = count;
        }

        public Guid ConsumerId { get; }
        public VideoRequiredTypes RequiredTypes { get; }
        public int Count { get; }

        /// <summary>What the decoder of the RGB pictures is told besides the frames.</summary>
        public RgbDecodingDescription RgbDescr { get; } = new RgbDecodingDescription();
    }

    public class RgbDecodingDescription
    {
        public Gardalor.DecodingProviding.AdditionalDecodingInfo AdditionalDecodingInfo { get; set; }
    }
}
