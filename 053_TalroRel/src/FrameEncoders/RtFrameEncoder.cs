/*
 * Feeds a frame encoder from a real-time camera channel, attaching the base video queue to the
 * main stream or to the alternative stream, depending on the forced flag and the channel
 * definition. Each call to GetFrameFromActiveQueue dequeues from whichever queue is active. After
 * a long run of empty dequeues while the channel uses an alternative stream, it attaches a second
 * queue to the main stream and restricts decoding to I-frames. It switches back as soon as the
 * base queue holds frames again. IsAlive turns false when no frame has arrived within
 * StreamMissingTimeoutMs, as judged by DateSpanDifference, and Dispose detaches both queues from
 * the channel.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;

namespace TalroRel.FrameEncoders
{
    class RtFrameEncoder : FrameEncoder
    {
        #region [ Constants ]

        /// <summary>
        /// Used both as the argument to Dequeue and as the number of consecutive empty dequeues
        /// tolerated before falling back to the main stream.
        /// </summary>
        private const int MaxFailedFrameDequeues = 100;
        private const int StreamMissingTimeoutMs = 10 * 1000;

        #endregion
        
        #region [ Fields ]

        private readonly RealTimeCameraChannel _rtChannel;
        /// <summary>
        /// A separate subscriber id lets the fallback queue be attached and detached without
        /// touching the queue registered under Id.
        /// </summary>
        private readonly Guid _advancedQueueId = Guid.NewGuid();
        private DependentFrameQueue _activeVideoQueue;
        private readonly DependentFrameQueue _advancedVideoQueue = new DependentFrameQueue(1, 5000, false);

        private readonly bool _forceUseMainVideoStream;

        private volatile bool _isAlive = true;

        private int _failedDequeueCnt = 0;
        private bool _switchedToMainStream = false;
        /// <summary>
        /// Keeps the OnlyIFrames value from before the fallback so switching back can restore it.
        /// </summary>
        private bool _oldOnlyIFramesState = false;

        /// <summary>
        /// Environment.TickCount of the last received frame; it stays 0 until the first frame
        /// arrives.
        /// </summary>
        private int _lastFrameReceivedTicks;

        #endregion

        #region [ Ctor ]

        public RtFrameEncoder(IFrameDecodingService frameDecodingService, RealTimeCameraChannel rtChannel,
            int resolutionX, int resolutionY, int globalFpsLimit, bool usePFrames, bool allowOriginalMjpeg,
            RotationModes rotationMode, bool minQueueSize = false, bool forceUseMainVideoStream = false)
            : base(frameDecodingService, resolutionX, resolutionY, globalFpsLimit, usePFrames,
                allowOriginalMjpeg, rotationMode, minQueueSize)
        {
            _rtChannel = rtChannel;
            _activeVideoQueue = VideoQueue;
            _forceUseMainVideoStream = forceUseMainVideoStream;
        }

        #endregion

        #region [ Properties ]

        public override bool IsAlive { get { return _isAlive; } }

        #endregion

        #region [ Overridden ]

        protected override void PrepareFrameEncoder()
        {
            var chType = _forceUseMainVideoStream || !_rtChannel.ChDef.UseAlternativeStream
                ? ChannelStreamTypes.MainVideo
                : ChannelStreamTypes.AlternativeVideo;

            _rtChannel.AttachFrameQueue(chType, Id, VideoQueue);
        }

        protected override FrameRef GetFrameFromActiveQueue()
        {
            // During the fallback the base queue stays attached to its own stream, so any frame
            // landing there means that stream is delivering again.
            if (_switchedToMainStream && (VideoQueue).Count > 0)
            {
                SwitchToAnotherStream(false /* начинаем обработку кадров, поступающих по альтернативному потоку */);
            }

            var frame = _activeVideoQueue.Dequeue(MaxFailedFrameDequeues);
            if (frame == null && !_switchedToMainStream)
            {
                // For example, the 101st empty dequeue in a row makes the counter 101, which
                // exceeds 100 and triggers the switch.
                if (++_failedDequeueCnt > MaxFailedFrameDequeues && _rtChannel.ChDef.UseAlternativeStream)
                {
                    SwitchToAnotherStream(true /* переключаемся на анализ основного потока, */);
                }
            }

            if (frame != null)
            {
                // Any frame resets the count, so only an unbroken run of empty dequeues leads to a
                // fallback.
                _failedDequeueCnt = 0;
                _lastFrameReceivedTicks = Environment.TickCount;
                _isAlive = true;
            }
            else if (DateSpanDifference.CalculateIfLargerThan(_lastFrameReceivedTicks, StreamMissingTimeoutMs))
            {
                _isAlive = false;
            }

            return frame;
        }

        private void SwitchToAnotherStream(bool switchToMainStream)
        {
            _switchedToMainStream = switchToMainStream;

            if (_switchedToMainStream)
            {
                _rtChannel.AttachFrameQueue(ChannelStreamTypes.MainVideo, _advancedQueueId,
                    _advancedVideoQueue);
                _oldOnlyIFramesState = OnlyIFrames;
                OnlyIFrames = true;
            }
            else
            {
                _rtChannel.FullDetachFrameQueue(_advancedQueueId);
                OnlyIFrames = _oldOnlyIFramesState;
            }

            // Drops frames still buffered from the stream being left before the active queue is
            // swapped.
            _activeVideoQueue.Clear();

            _activeVideoQueue = _switchedToMainStream ? _advancedVideoQueue : VideoQueue;
            RotationMode = _switchedToMainStream
                ? _rtChannel.ChDef.MainStreamRotationMode
                : _rtChannel.ChDef.AltStreamRotationMode;

            // Decoding restarts on a key frame, because P-frames cannot follow on from a frame of
            // the other stream.
            WaitForIFrame = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing) return;

            // This class owns the fallback queue, so it disposes it here, then detaches from the
            // channel under both ids.
            _advancedVideoQueue.Dispose();
            _rtChannel.FullDetachFrameQueue(Id);
            _rtChannel.FullDetachFrameQueue(_advancedQueueId);
        }

        #endregion
    }
}
