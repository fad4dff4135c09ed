/*
 * Throttles frames sent to an IFrameLimited to at most Limit per second, judged by each frame's
 * timestamp rather than by wall-clock time. Frames are forwarded only while the target is started,
 * not suspended and not disposed.
 */
using System;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Diagnostics.Logs;
using Recar2.Algorithms;

namespace Recar2.Core
{
    internal sealed class FpsLimiter
    {
        public FpsLimiter(IFrameLimited limited)
        {
            Verify.Argument.IsNotNull(limited, nameof(limited));

            _limited = limited;
        }

        /// <summary>
        /// 1000 divided by the limit, truncated to whole milliseconds: 25 gives 40 ms and 3 gives
        /// 333 ms. Null gives 0, which lets every frame through, as does any limit above 1000.
        /// </summary>
        public double? Limit
        {
            get { return _limit; }
            set
            {
                if (_limit != value)
                {
                    _limit = value;
                    if (value.HasValue)
                        _frameDelta = (int)(1000 / value.Value);
                    else
                        _frameDelta = 0;
                }
            }
        }

        public bool TryPushFrame(DateTime timestamp, IFrameMetadata metadata)
        {
            var result = false;
            // Overshoot from the last accepted frame shortens the next gap. For example, with a 40
            // ms delta, a frame accepted after 55 ms sets compensation to 15, so the next frame
            // needs only 25 ms.
            var frameDelta = _frameDelta - _compensation;
            if (frameDelta > 0)
            {
                // A timestamp that goes backwards resets the reference point. The interval then
                // becomes zero instead of negative, and throttling restarts from that frame.
                if (timestamp < _last)
                {
                    _last = timestamp;
                    Log.Warn(
                        "Frame timestamp less them previous. Possible, changed system time or timezone.");
                }
                var interval = timestamp - _last;

                if (interval.TotalMilliseconds >= frameDelta)
                {
                    result = SendFrameToLimited(timestamp, metadata);
                    // Moves _last to this frame's timestamp even when SendFrameToLimited returned
                    // false.
                    _last += interval;
                    _compensation = Math.Max(0, (int)interval.TotalMilliseconds - frameDelta);
                }
            }
            else
            {
                _compensation = 0;
                result = SendFrameToLimited(timestamp, metadata);
            }

            return result;
        }

        private bool SendFrameToLimited(DateTime timestamp, IFrameMetadata metadata)
        {
            if (_limited.IsStarted && !_limited.IsSuspended && !_limited.IsDisposed)
            {
                _limited.ProcessVideoFrame(timestamp, metadata);
                return true;
            }

            return false;
        }

        private static readonly ILog Log = LogManager.GetCurrentClassLog();
        private readonly IFrameLimited _limited;
        private double? _limit;
        private volatile int _frameDelta;
        private DateTime _last;
        private int _compensation;
    }
}
