/*
 * Buffers incoming frames in a locked queue and replays them on a background worker. The worker
 * hands each frame to SetPicture and then sleeps for a time scaled from the average receive
 * interval. Producers call Add, which trims the queue when it is over capacity. The worker takes
 * the next frame and drops stale ones while newer ones wait. Three statistics track arrival ticks,
 * display ticks and frame timestamps. UpdateStat must be called from time to time to copy the
 * average receive interval into the sleep base. Start and Stop set a running flag, and the worker
 * restarts on completion while that flag is still set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using SolveTro.Stat;

namespace SolveTro
{
    public class FrameBuffer
    {
        #region Closure Variables

        private const double BufferTimeMs = 700;
        private const int MaxFrameDeltaMs = 1500;
        private const int MaxQueueSize = 100;
        #endregion
        public SetPictureHandler SetPicture;
        /// <summary>
        /// Shared by Add, Stop, Clear and the worker thread, so every access locks on this queue.
        /// </summary>
        private readonly Queue<FrameInfo> _frameQueue = new Queue<FrameInfo>(10);
        private readonly TickCountFlowStatistics _receiveStatistics = new TickCountFlowStatistics(5000, 5);
        private readonly TickCountFlowStatistics _bufferStatistics = new TickCountFlowStatistics(5000, 5);
        private readonly DateTimeFlowStatistics _frameStatistics = new DateTimeFlowStatistics(5000, 5);
        private readonly BackgroundWorker _frameDequeuer = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Base sleep in milliseconds between displayed frames. It is 50 until UpdateStat replaces
        /// it with the measured average receive interval.
        /// </summary>
        private int _averageInterval = 50;
        private volatile bool _running;
        private Guid _id = Guid.NewGuid();
        
        public FrameBuffer()
        {
            _frameDequeuer.DoWork += frameDequeuer_DoWork;
            // Stop followed quickly by Start leaves Start returning early while the old worker is
            // busy. This handler then relaunches the worker once the cancelled one ends, because
            // _running is true again.
            _frameDequeuer.RunWorkerCompleted += (s, e) => { if (_running) Start(); };
        }

        void frameDequeuer_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each pass shows at most one frame and then sleeps. Exceptions are logged, so the
            // loop keeps running until cancelled.
            while (!_frameDequeuer.CancellationPending)
            {
                try
                {
                    double delta = 0;
                    var frame = GetNextFrame(ref delta);
                    SetFrameAndSleep(frame, delta);
                }
                catch (Exception ex)
                {
                    SLogger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Frames older than MaxFrameDeltaMs are skipped only while another frame is queued, so the
        /// newest stale frame is still shown. A queued null ends the search and is returned. An
        /// empty queue returns null and leaves delta at 0.
        /// </summary>
        private FrameInfo GetNextFrame(ref double delta)
        {
            FrameInfo frame = null;
            lock (_frameQueue)
            {
                while (_frameQueue.Count > 0)
                {
                    try
                    {
                        frame = _frameQueue.Dequeue();
                        if (frame == null)
                            break;
                        delta = (DateTime.UtcNow - frame.Received).TotalMilliseconds;
                        if (delta > MaxFrameDeltaMs && _frameQueue.Count > 0)
                            continue;
                        break;
                    }
                    catch (Exception ex)
                    {
                        SLogger.LogException(ex);
                        break;
                    }
                }
            }
            return frame;
        }

       

        private void SetFrameAndSleep(FrameInfo frame, double delta)
        {
            var coeff = 0.7;
            if (frame != null)
            {
                // A fresher frame gives a longer sleep and an older one a shorter sleep, so the
                // buffer drains when behind. With an interval of 50: delta 0 gives 1.7 (85 ms),
                // delta 700 gives 1.0 (50 ms), and delta 1400 gives 0.3, raised to 0.4 (20 ms).
                coeff = 1 + (BufferTimeMs - delta) * 0.7 / BufferTimeMs;
                if (SetPicture != null)
                {
                    SetPicture(frame);
                     // Display times are recorded only when a handler is attached.
                     _bufferStatistics.Add(Environment.TickCount);
                }
                if (coeff < 0.4)
                    coeff = 0.4;
                if (coeff > 2.0)
                    coeff = 2.0;
            }
            // With no frame the default 0.7 applies, so with an interval of 50 the worker polls
            // every 35 ms.
            var time = (int)(_averageInterval * coeff);
            Thread.Sleep(time);
        }

        public void Add(FrameInfo frame)
        {
            lock (_frameQueue)
            {
                // The queue is trimmed to 100 and then one frame is added, so it holds at most 101
                // frames, and the oldest are lost first.
                while (_frameQueue.Count > MaxQueueSize)
                    _frameQueue.Dequeue();
                _frameQueue.Enqueue(frame);
            }

            // Null frames are still queued and counted as arrivals, but they add no timestamp.
            if (frame != null)
                _frameStatistics.Add(frame.TimeStamp);
            _receiveStatistics.Add(Environment.TickCount);


        }

        public void Start()
        {
            _running = true;
            // Calling Start while the worker runs only sets the flag, which lets the completion
            // handler restart after a pending cancel.
            if (_frameDequeuer.IsBusy)
                return;
            _frameDequeuer.RunWorkerAsync();
        }

        public void Stop()
        {
            lock (_frameQueue)
            {
                _frameQueue.Clear();
            }
            // The worker notices cancellation only after its current sleep, so one more queued
            // frame may be shown if Add runs in between.
            _running = false;
            _frameDequeuer.CancelAsync();
        }

        public void Clear()
        {
            lock (_frameQueue)
            {
                _frameQueue.Clear();
            }
        }

        public void UpdateStat()
        {
            try
            {
                // The average is copied only when the statistics report data that is current
                // within 5000 ms. The cast drops the fraction.
                if (_receiveStatistics.IsStatisticsActual(5000))
                    _averageInterval = (int) _receiveStatistics.Avg;
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        public double GetReceiveFps()
        {
            // Intervals are in milliseconds, so an average of 250 gives 4.0 fps. The minimum fps
            // below comes from the largest interval.
            return 1000.0 / _receiveStatistics.Avg;
        }

        public double GetMinReceiveFps()
        {
            return 1000.0 / (_receiveStatistics.Max * 1.0);
        }

        public double GetMaxReceiveFps()
        {

            var i = (1000.0 / (_receiveStatistics.Min * 1.0));
            // A zero smallest interval would give infinity, which is reported as 0.
            if (!double.IsInfinity(i))
                return i;
            return 0;
        }

        public double GetReceiveAverageDelay()
        {
            return _receiveStatistics.Avg;
        }

        public double GetReceiveMinDelay()
        {
            return _receiveStatistics.Min;
        }

        public double GetReceiveMaxDelay()
        {
            return _receiveStatistics.Max;
        }

        public double GetBufferAverageDelay()
        {
            return _bufferStatistics.Avg;
        }

        public double GetBufferMinDelay()
        {
            return _bufferStatistics.Min;
        }

        public double GetBufferaxDelay()
        {
            return _bufferStatistics.Max;
        }


        public double GetFrameAverageDelay()
        {
            return _frameStatistics.Avg;
        }

        public double GetFrameMinDelay()
        {
            return _frameStatistics.Min;
        }

        public double GetFrameaxDelay()
        {
            return _frameStatistics.Max;
        }


        public override string ToString()
        {
            return _id.ToString();
        }

 
    }
}
