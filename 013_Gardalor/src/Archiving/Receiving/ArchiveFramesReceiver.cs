using System;
using System.Threading;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>Which media of an archive channel are read.</summary>
    public enum ArchiveChannelType
    {
        Undefined = 0,
        /// <summary>An ordinary camera channel: video and sound.</summary>
        Default,
        /// <summary>A channel kept for another server (reserve mode): video and sound.</summary>
        Reserved,
        /// <summary>Video only; a sound link is ignored.</summary>
        VideoOnly,
        /// <summary>An IP channel of a backup: video and sound.</summary>
        IP
    }

    /// <summary>Where an archive receiver reads the frames of one channel from (the server's stores, a file of a backup ...).</summary>
    public interface IArchiveStreamReadingStrategy : IDisposable
    {
        /// <summary>Puts the read position of the medium at the time; false when it holds no frame there.</summary>
        bool Seek(Guid channelId, MediaTypes mediaType, DateTime timeUtc, SearchTypes searchType);

        /// <summary>The next frame of the medium in the direction; null at the end.</summary>
        FrameRef Read(MediaTypes mediaType, bool forward);
    }

    /// <summary>
    /// Reads a channel's archive on its own thread and hands the frames to its distributor: from the video link
    /// (and the sound link, forward only) in the direction, at the speed (frames are held back so that their
    /// times pass at that rate; no pause at a speed of 0 or less), key frames only if asked, and one video frame
    /// only if asked. When the archive ends it hands on the end mark. It stops when the distributor takes no more.
    /// </summary>
    public class ArchiveFramesReceiver : IArchiveFramesReceiver
    {
        private readonly ArchiveFramesReceiverParams _params;
        private readonly IArchiveFramesDistributor _distributor;
        private readonly IArchiveStreamReadingStrategy _strategy;
        private readonly bool _readSound;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;
        private volatile bool _working;

        public ArchiveFramesReceiver(ArchiveFramesReceiverParams receiverParams, IArchiveFramesDistributor framesDistributor,
            int maxBufferedVideoFrames, IArchiveStreamReadingStrategy strategy, ArchiveChannelType channelType)
        {
            if (receiverParams == null) throw new ArgumentNullException("receiverParams");
            if (framesDistributor == null) throw new ArgumentNullException("framesDistributor");
            if (strategy == null) throw new ArgumentNullException("strategy");
            _params = receiverParams;
            _distributor = framesDistributor;
            _strategy = strategy;
            MaxBufferedVideoFrames = maxBufferedVideoFrames;
            _readSound = receiverParams.SoundLink != null && receiverParams.IsForward && channelType != ArchiveChannelType.VideoOnly;
        }

        /// <summary>How many video frames the distributor may hold that its reader has not taken yet.</summary>
        public int MaxBufferedVideoFrames { get; private set; }

        public bool IsWorking
        {
            get { return _working; }
        }

        public void Start()
        {
            if (_thread != null)
                return;
            _working = true;
            _thread = new Thread(Work) { IsBackground = true, Name = "Archive frames receiver " + _params.ChannelId };
            _thread.Start();
        }

        public void Stop()
        {
            _stop.Set();
            var thread = _thread;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(5000);
        }

        public void Dispose()
        {
            Stop();
            _strategy.Dispose();
        }

        private void Work()
        {
            try
            {
                Read();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Archive frames receiver of channel " + _params.ChannelId);
            }
            finally
            {
                _working = false;
            }
        }

        private void Read()
        {
            Guid channelId = _params.ChannelId;
            bool forward = _params.IsForward;
            DateTime start = _params.VideoLink != null ? _params.VideoLink.timestmp : DateTime.MinValue;
            bool hasVideo = _strategy.Seek(channelId, MediaTypes.Main, start, _params.SearchType);
            bool hasSound = _readSound && _strategy.Seek(channelId, MediaTypes.Sound, _params.SoundLink.timestmp, _params.SearchType);
            FrameRef video = hasVideo ? NextVideo(forward) : null;
            FrameRef sound = hasSound ? _strategy.Read(MediaTypes.Sound, true) : null;
            DateTime? firstTime = null, lastTime = null;
            DateTime startedUtc = DateTime.UtcNow;
            while (video != null || sound != null)
            {
                bool takeVideo = sound == null || (video != null && video.FrameWrapper.TimeStamp <= sound.FrameWrapper.TimeStamp);
                FrameRef frame = takeVideo ? video : sound;
                DateTime time = frame.FrameWrapper.TimeStamp;
                if (firstTime == null)
                    firstTime = time;
                if (!WaitForTime(firstTime.Value, time, startedUtc))
                {
                    Dispose(video, sound);
                    return;
                }
                lastTime = time;
                if (!_distributor.Distribute(channelId, new ArchiveFrameData(frame, null)))
                {
                    Dispose(takeVideo ? sound : video);
                    return;
                }
                if (takeVideo)
                {
                    if (_params.OneVideoFrameOnly)
                    {
                        Dispose(sound);
                        return;
                    }
                    video = NextVideo(forward);
                }
                else
                {
                    sound = _strategy.Read(MediaTypes.Sound, true);
                }
            }
            if (!_stop.WaitOne(0))
                _distributor.Distribute(channelId, new ArchiveFrameData(null, lastTime ?? start));
        }

        private FrameRef NextVideo(bool forward)
        {
            while (!_stop.WaitOne(0))
            {
                FrameRef frame = _strategy.Read(MediaTypes.Main, forward);
                if (frame == null || !(_params.ForceOnlyI || _params.ForceOnlyIfromDb) || frame.FrameWrapper.IsIFrame())
                    return frame;
                frame.Dispose();
            }
            return null;
        }

        /// <summary>Holds the frame back until its time is due at the speed; false when the receiver is stopped.</summary>
        private bool WaitForTime(DateTime firstTime, DateTime time, DateTime startedUtc)
        {
            if (_params.Speed <= 0)
                return !_stop.WaitOne(0);
            double archiveMs = Math.Abs((time - firstTime).TotalMilliseconds) / _params.Speed;
            double waitMs = archiveMs - (DateTime.UtcNow - startedUtc).TotalMilliseconds;
            return !_stop.WaitOne(waitMs > 0 ? TimeSpan.FromMilliseconds(Math.Min(waitMs, int.MaxValue)) : TimeSpan.Zero);
        }

        private static void Dispose(params FrameRef[] frames)
        {
            foreach (var frame in frames)
            {
                if (frame != null)
                    frame.Dispose();
            }
        }
    }
}
