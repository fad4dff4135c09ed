using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI.DecodedVideo
{
    /// <summary>
    /// The decoded live video of channels for the client's viewers: a subscriber gets the pictures (BGR24) or the
    /// sound (16-bit PCM) of a stream of a real-time channel, decoded on a thread of its own, until it disposes its
    /// subscription. The frames come through a queue attached to the channel's stream, which starts the stream while
    /// a subscriber is there. Video is decoded by VideoFrameDecoder (the decoder service's decoders, JPEG for MJPEG),
    /// sound by the frame decoding service's sound converter.
    /// </summary>
    public class DecodedVideoProvider : IDisposable
    {
        private readonly IRtChannelsProvider _channels;
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IDecoderService _decoderService;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <param name="channels">Where the channels come from: the program's real-time channels, or channels of their servers.</param>
        public DecodedVideoProvider(IRtChannelsProvider channels, IFrameDecodingService frameDecodingService, IDecoderService decoderService)
        {
            if (frameDecodingService == null)
                throw new ArgumentNullException("frameDecodingService");
            if (decoderService == null)
                throw new ArgumentNullException("decoderService");
            _channels = channels;
            _frameDecodingService = frameDecodingService;
            _decoderService = decoderService;
        }

        /// <summary>The channel of that id, or null when the provider has none.</summary>
        public RealTimeCameraChannel GetChannel(Guid channelId)
        {
            return _channels == null ? null : _channels.GetRealTimeCameraChannel(channelId);
        }

        /// <summary>The pictures of the channel's main or alternative video; null when there is no such channel.</summary>
        public IDisposable SubscribeVideo(Guid channelId, bool alternative, Action<ImageData> onPicture)
        {
            var channel = GetChannel(channelId);
            return channel == null ? null : SubscribeVideo(channel, alternative, onPicture);
        }

        public IDisposable SubscribeVideo(RealTimeCameraChannel channel, bool alternative, Action<ImageData> onPicture)
        {
            if (onPicture == null)
                throw new ArgumentNullException("onPicture");
            var decoder = new VideoFrameDecoder(_decoderService);
            return Start(channel, alternative ? ChannelStreamTypes.AlternativeVideo : ChannelStreamTypes.MainVideo, frame =>
            {
                var picture = decoder.Decode(frame.FrameWrapper.Frame);
                if (picture != null)
                    onPicture(picture);
            }, decoder);
        }

        /// <summary>The sound of the channel's main or alternative stream as 16-bit PCM, with the sound frame it came from (its rate and channels).</summary>
        public IDisposable SubscribeSound(RealTimeCameraChannel channel, bool alternative, Action<IReferencedBytes, RawSoundFrame> onPcm)
        {
            if (onPcm == null)
                throw new ArgumentNullException("onPcm");
            var converter = _frameDecodingService.CreateSoundFrameConverter();
            return Start(channel, alternative ? ChannelStreamTypes.AlternativeSound : ChannelStreamTypes.MainSound, frame =>
            {
                if (!frame.FrameWrapper.IsSoundFrame())
                    return;
                var pcm = converter.GetSoundFragment(frame);
                if (pcm != null)
                    onPcm(pcm, (RawSoundFrame)frame.FrameWrapper.Frame);
            }, converter);
        }

        private Subscription Start(RealTimeCameraChannel channel, ChannelStreamTypes streamType, Action<FrameRef> handle, IDisposable decoder)
        {
            if (channel == null)
                throw new ArgumentNullException("channel");
            var subscription = new Subscription(this, channel, streamType, handle, decoder);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            subscription.Start();
            return subscription;
        }

        /// <summary>Ends every subscription.</summary>
        public void Dispose()
        {
            List<Subscription> subscriptions;
            lock (_subscriptions)
                subscriptions = new List<Subscription>(_subscriptions);
            foreach (var subscription in subscriptions)
                subscription.Dispose();
        }

        /// <summary>One stream of one channel, taken from its queue and decoded on its own thread.</summary>
        private sealed class Subscription : IDisposable
        {
            private readonly DecodedVideoProvider _owner;
            private readonly RealTimeCameraChannel _channel;
            private readonly ChannelStreamTypes _streamType;
            private readonly Action<FrameRef> _handle;
            private readonly IDisposable _decoder;
            private readonly Guid _queueId = Guid.NewGuid();
            // A queue that drops whole groups of pictures when the decoding falls behind, so what stays decodes.
            private readonly DependentAndSoundFrameQueue _queue = new DependentAndSoundFrameQueue(50, 25);
            private volatile bool _stopped;
            private Thread _thread;

            public Subscription(DecodedVideoProvider owner, RealTimeCameraChannel channel, ChannelStreamTypes streamType, Action<FrameRef> handle,
                IDisposable decoder)
            {
                _owner = owner;
                _channel = channel;
                _streamType = streamType;
                _handle = handle;
                _decoder = decoder;
            }

            public void Start()
            {
                _thread = new Thread(Run) { IsBackground = true, Name = "Decoding " + _channel.ChannelId + " " + _streamType };
                _thread.Start();
                _channel.AttachFrameQueue(_streamType, _queueId, _queue);
            }

            private void Run()
            {
                while (!_stopped)
                {
                    var frame = _queue.Dequeue(200);
                    if (frame == null)
                        continue;
                    try
                    {
                        if (!_stopped)
                            _handle(frame);
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, "Decoding the " + _streamType + " of channel " + _channel.ChannelId);
                    }
                    finally
                    {
                        frame.Dispose();
                    }
                }
                _decoder.Dispose();
            }

            public void Dispose()
            {
                lock (_owner._subscriptions)
                {
                    if (!_owner._subscriptions.Remove(this))
                        return;
                }
                _channel.DetachFrameQueue(_streamType, _queueId);
                _stopped = true;
                _queue.Dispose();
            }
        }
    }
}
