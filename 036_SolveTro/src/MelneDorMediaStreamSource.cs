/*
 * Feeds H.264 frames pushed by the application to the media pipeline through a MediaStreamSource.
 * SetResolution must be called for OpenMediaAsync to report real dimensions: its worker waits up
 * to five seconds for that call before describing a single H264 video stream. SetFrame queues
 * frames under a lock on _frameQueue and signals _frameSetWh. Each video sample request starts a
 * worker that waits for that signal, dequeues one frame, records its timestamp and reports it as a
 * sample. Stop or CloseMedia sets _stopped, which ends a waiting worker on its next timeout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;

namespace SolveTro
{
    public class MelneDorMediaStreamSource: MediaStreamSource {
        private MediaStreamDescription _videoDesc;
        
        private int _width;
        private int _height;
        
        public EventHandler OnWaitTimeout;
        public EventHandler OnFrameSent;
        public EventHandler OnFrameRequested;
        
        private volatile bool _stopped;
        private volatile bool _videoStarted;
        private readonly Dictionary<MediaSampleAttributeKeys, string> _emptySampleDict = new Dictionary<MediaSampleAttributeKeys, string>();
        /// <summary>
        /// Manual-reset, so once SetResolution sets it, every later wait or check passes
        /// immediately.
        /// </summary>
        private readonly ManualResetEvent _resolutionSet = new ManualResetEvent(false);
        private readonly Queue<FrameInfo> _frameQueue = new Queue<FrameInfo>();
        /// <summary>
        /// Set by SetFrame after enqueueing; GetVideoSample resets it under the same lock when it
        /// takes the last frame.
        /// </summary>
        private readonly ManualResetEvent _frameSetWh = new ManualResetEvent(false);
        
        /// <summary>
        /// Timestamps of sent frames. Before SetVideoStarted, every sent frame adds one; afterwards
        /// each send removes one and adds one, so the count stops growing.
        /// </summary>
        private readonly Queue<DateTime> _timeStampQueue = new Queue<DateTime>();
        
        public MelneDorMediaStreamSource() {
            _stopped = false;
        }
        
        public void SetVideoStarted() {
            _videoStarted = true;
        }
    
        public void SetResolution(int width, int height) {
            _width = width;
            _height = height;
            _resolutionSet.Set();
        }
        
        public bool IsResolutionSet() {
            return _resolutionSet.WaitOne(0); // non blocking check
        }
        
        protected override void OpenMediaAsync() {
            try {
                var bw = new BackgroundWorker();
                bw.DoWork += (o, args) => ReportOpenMedia();
                bw.RunWorkerAsync();
            } catch(Exception e) {
                SLogger.LogException(e);
            }
        }

        private void ReportOpenMedia() {
            // On a 5000 ms timeout the code goes on anyway, and width and height are reported as
            // "0".
            _resolutionSet.WaitOne(5000);
            
            // Zero duration and no seeking describe a live stream.
            var mediaSourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>() {
                { MediaSourceAttributesKeys.Duration, TimeSpan.FromSeconds(0).Ticks.ToString(CultureInfo.InvariantCulture) },
                { MediaSourceAttributesKeys.CanSeek, false.ToString() } };

            var mediaStreamDescriptions = new List<MediaStreamDescription>();
            
            PrepareVideo();
            mediaStreamDescriptions.Add(_videoDesc);
            
            ReportOpenMediaCompleted(mediaSourceAttributes, mediaStreamDescriptions);
        }

        private void PrepareVideo() {
            var streamAttributes = new Dictionary<MediaStreamAttributeKeys, string> {
                { MediaStreamAttributeKeys.VideoFourCC, "H264" },
                { MediaStreamAttributeKeys.Width, _width.ToString(CultureInfo.InvariantCulture) },
                { MediaStreamAttributeKeys.Height, _height.ToString(CultureInfo.InvariantCulture) },
            };
            var sourceStreamDescription = new MediaStreamDescription(MediaStreamType.Video, streamAttributes);
            _videoDesc = sourceStreamDescription;
        }
        
        public void SetFrame(FrameInfo frame) {
            lock (_frameQueue) {
                _frameQueue.Enqueue(frame);
                // ShrinkQueue with its defaults trims the queue once it exceeds 20 frames,
                // stopping at an independent frame.
                _frameQueue.ShrinkQueue();
                
                if (_frameQueue.Count > 0) {
                    _frameSetWh.Set();
                }
            }
        }

        /// <summary>
        /// Only video requests start a worker; OnFrameRequested fires on the calling thread before
        /// it.
        /// </summary>
        protected override void GetSampleAsync(MediaStreamType mediaStreamType) { 
            try {
                if (mediaStreamType == MediaStreamType.Video) {
                    if (OnFrameRequested != null) {
                        OnFrameRequested(this, new EventArgs());
                    }

                    var bwVideo = new BackgroundWorker();
                    bwVideo.DoWork += (o, args) => GetVideoSample();
                    bwVideo.RunWorkerAsync();
                }
            } catch (Exception e) {
                SLogger.LogException(e);
            }
        }

        /// <summary>
        /// Returns the oldest recorded timestamp without removing it, or null when none has been
        /// sent yet.
        /// </summary>
        public DateTime? DequeueTimeStamp() {
            lock (_frameQueue) {
                if (_timeStampQueue.Count > 0) {
                    return _timeStampQueue.Peek();
                }
                return null;
            }
        }
        
        private void GetVideoSample() {
            try {
                // Waits in 10-second slices so that a stop is noticed; a stopped source returns
                // without reporting a sample.
                while (!_frameSetWh.WaitOne(10000)) {
                    if (_stopped) {
                        return;
                    }
                }
                
                var ms = new MemoryStream();
                lock (_frameQueue) {
                    var fi = _frameQueue.Dequeue();
                    var frame = fi.Frame;
                    
                    // The queue is kept under the _frameQueue lock so that DequeueTimeStamp sees a
                    // consistent state.
                    if (_videoStarted && _timeStampQueue.Count > 0) {
                        _timeStampQueue.Dequeue();
                    }
                    _timeStampQueue.Enqueue(fi.TimeStamp);

                    // Resetting here, under the lock, keeps the handle from staying signaled for
                    // an empty queue.
                    if (_frameQueue.Count == 0) {
                        _frameSetWh.Reset();
                    }

                    ms.Write(frame, 0, frame.Length);
                }
                
                // The whole stream is one sample, with timestamp 0 and no sample attributes.
                var mss = new MediaStreamSample(
                                _videoDesc,
                                ms, 
                                0, 
                                ms.Length,
                                0,
                                _emptySampleDict);
                if (OnFrameSent != null) {
                    OnFrameSent(this, new EventArgs());
                }
                
                ReportGetSampleCompleted(mss);
            } catch (Exception e) {
                SLogger.LogException(e);
            }
        }
        
        protected override void CloseMedia() {
            _stopped = true;
        }
        
        public void Stop() {
            _stopped = true;
        }
        
        protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind) {
        }
        protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription) {
        }
        /// <summary>
        /// Seeks are acknowledged at the requested time without touching the frame queue.
        /// </summary>
        protected override void SeekAsync(long seekToTime) {
        	ReportSeekCompleted(seekToTime);
        }
    }
}
