using System;
using System.Collections.Generic;
using System.Linq;
using CommonTools.DataQueue;
using Gardalor.Config;
using Gardalor.Frames;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Events;
using Gardalor.RealTimeFrameProviding.Statistics;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The live channel of one camera in a running program. It takes the frames and device events of its camera
    /// service and hands a copy of each frame to every queue attached to the frame's stream type; it starts a
    /// stream on the camera when a queue comes for it (while auto start is on for that stream) and, if so built,
    /// stops it when the last queue leaves. Its events (those that its event receiver lets through while event
    /// processing is on) go to every attached event queue. Its commands go to its command processor.
    /// Who builds it (the server's channel manager, the gateway, the configurator) sets its camera service,
    /// identity, event receiver and command processor.
    /// </summary>
    public partial class RealTimeCameraChannel : IDisposable
    {
        private class Subscriber
        {
            public IQueueWriter<FrameRef> Queue;
            public DateTime AttachedUtc;
        }

        private class Stream
        {
            public readonly Dictionary<Guid, Subscriber> Queues = new Dictionary<Guid, Subscriber>();
            public readonly StreamStatisticsCollector Statistics = new StreamStatisticsCollector();
            public readonly Guid SequenceId = Guid.NewGuid();
            public long FramesCount;
            public bool AutoStart;
            public bool Disabled;
            public bool Running;
            /// <summary>Started by StartReceivingFrames: it runs without queues too.</summary>
            public bool Explicit;
        }

        private readonly object _sync = new object();
        private readonly bool _autoStartByDefault;
        private readonly bool _stopUnusedStreams;
        private readonly Dictionary<ChannelStreamTypes, Stream> _streams = new Dictionary<ChannelStreamTypes, Stream>();
        private readonly Dictionary<Guid, IQueueWriter<CoreEvent>> _eventQueues = new Dictionary<Guid, IQueueWriter<CoreEvent>>();
        private ICameraServiceProvider _cameraService;
        private ChannelEventReceiver _eventReceiver;
        private bool _eventsProcessing;
        private bool _disposed;

        /// <param name="autoStartByDefault">Auto start is on for every stream until DisableAutoStart.</param>
        /// <param name="stopUnusedStreams">A stream started for queues stops when its last queue is detached.</param>
        public RealTimeCameraChannel(bool autoStartByDefault, bool stopUnusedStreams)
        {
            _autoStartByDefault = autoStartByDefault;
            _stopUnusedStreams = stopUnusedStreams;
            CreateTime = DateTime.UtcNow;
            State = new RtChannelState();
        }

        public Guid ChannelId { get; set; }

        public string Name { get; set; }

        /// <summary>The channel's definition in the configuration.</summary>
        public SecChannel ChDef { get; set; }

        /// <summary>When the channel was built, in UTC.</summary>
        public DateTime CreateTime { get; private set; }

        public RtChannelState State { get; private set; }

        public IChannelCommandProcessor CommandProcessor { get; set; }

        /// <summary>The camera (or the server that relays it) that the frames and device events come from.</summary>
        public ICameraServiceProvider CameraService
        {
            get { lock (_sync) return _cameraService; }
            set
            {
                lock (_sync)
                {
                    if (_cameraService != null)
                    {
                        _cameraService.NewRawFrame -= OnNewRawFrame;
                        _cameraService.NewEvent -= OnNewDeviceEvent;
                    }
                    _cameraService = value;
                    if (_cameraService != null)
                    {
                        _cameraService.NewRawFrame += OnNewRawFrame;
                        _cameraService.NewEvent += OnNewDeviceEvent;
                    }
                }
            }
        }

        /// <summary>Where the channel's events come in; those it lets through go to the event queues.</summary>
        public ChannelEventReceiver EventReceiver
        {
            get { lock (_sync) return _eventReceiver; }
            set
            {
                lock (_sync)
                {
                    if (_eventReceiver != null)
                        _eventReceiver.EventReceived -= OnEventReceived;
                    _eventReceiver = value;
                    if (_eventReceiver != null)
                        _eventReceiver.EventReceived += OnEventReceived;
                }
            }
        }

        #region Frame queues and streams

        /// <summary>The queue gets a copy of each frame of the stream; the stream starts if auto start is on for it.</summary>
        public void AttachFrameQueue(ChannelStreamTypes streamType, Guid queueId, IQueueWriter<FrameRef> queue)
        {
            if (queue == null)
                throw new ArgumentNullException("queue");
            lock (_sync)
            {
                Stream stream = GetStream(streamType);
                stream.Queues[queueId] = new Subscriber { Queue = queue, AttachedUtc = DateTime.UtcNow };
                if (stream.AutoStart)
                    StartStream(streamType, stream);
            }
        }

        public void DetachFrameQueue(ChannelStreamTypes streamType, Guid queueId)
        {
            var toStop = new List<ChannelStreamTypes>();
            lock (_sync)
            {
                Stream stream;
                if (_streams.TryGetValue(streamType, out stream) && stream.Queues.Remove(queueId))
                    StopIfUnused(streamType, stream, toStop);
            }
            StopOnCamera(toStop);
        }

        /// <summary>Detaches the queue from every stream it is attached to.</summary>
        public void FullDetachFrameQueue(Guid queueId)
        {
            var toStop = new List<ChannelStreamTypes>();
            lock (_sync)
            {
                foreach (var pair in _streams)
                {
                    if (pair.Value.Queues.Remove(queueId))
                        StopIfUnused(pair.Key, pair.Value, toStop);
                }
            }
            StopOnCamera(toStop);
        }

        /// <summary>The stream starts when a queue is attached (now, if one is).</summary>
        public void EnableAutoStart(ChannelStreamTypes streamType)
        {
            lock (_sync)
            {
                Stream stream = GetStream(streamType);
                stream.AutoStart = true;
                if (stream.Queues.Count > 0)
                    StartStream(streamType, stream);
            }
        }

        /// <summary>Attaching a queue no longer starts the stream; a running stream goes on.</summary>
        public void DisableAutoStart(ChannelStreamTypes streamType)
        {
            lock (_sync)
                GetStream(streamType).AutoStart = false;
        }

        /// <summary>The stream never runs on this channel (it stops if it runs).</summary>
        public void DisableStreamType(ChannelStreamTypes streamType)
        {
            var toStop = new List<ChannelStreamTypes>();
            lock (_sync)
            {
                Stream stream = GetStream(streamType);
                stream.Disabled = true;
                StopStream(streamType, stream, toStop);
            }
            StopOnCamera(toStop);
        }

        /// <summary>Starts the stream now, with or without queues.</summary>
        public void StartReceivingFrames(ChannelStreamTypes streamType)
        {
            lock (_sync)
            {
                Stream stream = GetStream(streamType);
                StartStream(streamType, stream);
                if (stream.Running)
                    stream.Explicit = true;
            }
        }

        /// <summary>Stops the stream that StartReceivingFrames started; the queues stay attached.</summary>
        public void StopReceivingFrames(ChannelStreamTypes streamType)
        {
            var toStop = new List<ChannelStreamTypes>();
            lock (_sync)
            {
                Stream stream;
                if (_streams.TryGetValue(streamType, out stream))
                    StopStream(streamType, stream, toStop);
            }
            StopOnCamera(toStop);
        }

        /// <summary>Stops every stream of the channel; the queues stay attached.</summary>
        public void FullStopReceivingFrames()
        {
            var toStop = new List<ChannelStreamTypes>();
            lock (_sync)
            {
                foreach (var pair in _streams)
                    StopStream(pair.Key, pair.Value, toStop);
            }
            StopOnCamera(toStop);
        }

        /// <summary>True when a queue has been attached to the stream for at least the given time.</summary>
        public bool AnyLongLivedSubscriber(ChannelStreamTypes streamType, double seconds)
        {
            DateTime now = DateTime.UtcNow;
            lock (_sync)
            {
                Stream stream;
                return _streams.TryGetValue(streamType, out stream)
                       && stream.Queues.Values.Any(s => (now - s.AttachedUtc).TotalSeconds >= seconds);
            }
        }

        public ChannelStatistics GetStreamsStatistics()
        {
            DateTime now = DateTime.UtcNow;
            lock (_sync)
                return new ChannelStatistics(_streams.ToDictionary(p => p.Key, p => p.Value.Statistics.Snapshot(now)));
        }

        private Stream GetStream(ChannelStreamTypes streamType)
        {
            Stream stream;
            if (!_streams.TryGetValue(streamType, out stream))
            {
                stream = new Stream { AutoStart = _autoStartByDefault };
                _streams.Add(streamType, stream);
            }
            return stream;
        }

        private void StartStream(ChannelStreamTypes streamType, Stream stream)
        {
            if (stream.Running || stream.Disabled || _disposed || _cameraService == null)
                return;
            _cameraService.StartStream(streamType);
            stream.Running = true;
            State.SetStreamState(streamType, StreamState.Active);
        }

        private void StopIfUnused(ChannelStreamTypes streamType, Stream stream, List<ChannelStreamTypes> toStop)
        {
            if (_stopUnusedStreams && stream.Queues.Count == 0 && !stream.Explicit)
                StopStream(streamType, stream, toStop);
        }

        /// <summary>Marks the stream stopped and notes it in toStop, for StopOnCamera after the lock is let go.</summary>
        private void StopStream(ChannelStreamTypes streamType, Stream stream, List<ChannelStreamTypes> toStop)
        {
            stream.Explicit = false;
            if (!stream.Running)
                return;
            stream.Running = false;
            State.SetStreamState(streamType, StreamState.Stopped);
            toStop.Add(streamType);
        }

        /// <summary>
        /// Stops the noted streams on the camera, outside the lock: the camera's stop waits for its grabber, which may
        /// be waiting for the lock to hand on a frame. A stream that a queue started again meanwhile is started again.
        /// </summary>
        private void StopOnCamera(List<ChannelStreamTypes> toStop)
        {
            ICameraServiceProvider cameraService = CameraService;
            if (cameraService == null)
                return;
            foreach (var streamType in toStop)
            {
                cameraService.StopStream(streamType);
                lock (_sync)
                {
                    Stream stream;
                    if (_streams.TryGetValue(streamType, out stream) && stream.Running && _cameraService == cameraService)
                        cameraService.StartStream(streamType);
                }
            }
        }

        private void OnNewRawFrame(object sender, NewRawFrameEventArgs e)
        {
            RawFrame frame = e.Frame;
            if (frame == null)
                return;
            List<IQueueWriter<FrameRef>> queues;
            FrameRef frameRef;
            lock (_sync)
            {
                Stream stream;
                if (_disposed || !_streams.TryGetValue(e.StreamType, out stream) || stream.Disabled)
                {
                    DisposeBytes(frame);
                    return;
                }
                var wrapper = RawFrameWrapper.CreateFromRawFrame(frame);
                wrapper.Id = new FrameId { SeqId = stream.SequenceId, NumInSeq = stream.FramesCount++ };
                frameRef = new FrameRef(wrapper, ChannelId);
                stream.Statistics.Add(DateTime.UtcNow, frame.UndecodedRefData == null ? 0 : frame.UndecodedRefData.Length, wrapper.IsIFrame());
                if (State.GetStreamState(e.StreamType) != StreamState.Active)
                    State.SetStreamState(e.StreamType, StreamState.Active);
                queues = stream.Queues.Values.Select(s => s.Queue).ToList();
            }
            try
            {
                foreach (var queue in queues)
                {
                    if (!queue.IsDisposed)
                        queue.Enqueue(frameRef.GetCopy());
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "RealTimeCameraChannel: frame distribution of channel " + ChannelId);
            }
            finally
            {
                frameRef.Dispose();
            }
        }

        private static void DisposeBytes(RawFrame frame)
        {
            if (frame.UndecodedRefData != null)
                frame.UndecodedRefData.Dispose();
        }

        private void OnNewDeviceEvent(object sender, NewEventEventArgs e)
        {
            // The device's events go on as the channel's (inputs' levels kept in the state) through the event receiver.
            RawEvent rawEvent = e.Event as RawEvent ?? (e.Event as IpDeviceEvent)?.Convert();
            if (rawEvent is DeviceInputSignalLevelChangedEvent input)
                State.SetInputState(input.PortId, input.PortValue);
            if (rawEvent != null)
                EventReceiver?.ReceiveEvent(rawEvent);
            var noData = e.Event as NoDataConnectionDeviceEvent;
            if (noData == null)
                return;
            lock (_sync)
            {
                foreach (var pair in _streams)
                {
                    if (pair.Value.Running && (noData.StreamTypesMask & pair.Key) != 0)
                        State.SetStreamState(pair.Key, StreamState.NoConnection);
                }
            }
        }

        #endregion

        #region Events

        public void AttachEventQueue(Guid queueId, IQueueWriter<CoreEvent> queue)
        {
            if (queue == null)
                throw new ArgumentNullException("queue");
            lock (_sync)
                _eventQueues[queueId] = queue;
        }

        public void DetachEventQueue(Guid queueId)
        {
            lock (_sync)
                _eventQueues.Remove(queueId);
        }

        /// <summary>From now on the events that the event receiver lets through go to the event queues.</summary>
        public void StartEventsProcessing()
        {
            lock (_sync)
                _eventsProcessing = true;
        }

        public void StopEventsProcessing()
        {
            lock (_sync)
                _eventsProcessing = false;
        }

        private void OnEventReceived(RawEvent rawEvent)
        {
            List<IQueueWriter<CoreEvent>> queues;
            CoreEvent coreEvent;
            lock (_sync)
            {
                if (!_eventsProcessing || _disposed)
                    return;
                coreEvent = new CoreEvent(ChannelId, rawEvent, EventCategories.Info, State.Clone());
                queues = _eventQueues.Values.ToList();
            }
            foreach (var queue in queues)
            {
                if (!queue.IsDisposed)
                    queue.Enqueue(coreEvent);
            }
            NotifyEventProcessors(rawEvent);
        }

        #endregion

        /// <summary>Hands the command to the channel's command processor.</summary>
        public void ExecCommand(RawChannelCommand command, bool waitResult = false)
        {
            if (command == null)
                throw new ArgumentNullException("command");
            IChannelCommandProcessor processor = CommandProcessor;
            if (processor == null)
                throw new GardalorException("Channel " + ChannelId + " has no command processor");
            processor.ExecCommand(command, waitResult);
        }

        /// <summary>Stops the streams, lets go of the queues and releases the camera service.</summary>
        public void Dispose()
        {
            ICameraServiceProvider cameraService;
            var toStop = new List<ChannelStreamTypes>();
            lock (_sync)
            {
                if (_disposed)
                    return;
                foreach (var pair in _streams)
                    StopStream(pair.Key, pair.Value, toStop);
                _disposed = true;
                _streams.Clear();
                _eventQueues.Clear();
                cameraService = _cameraService;
            }
            StopOnCamera(toStop);
            DisposeEventProcessors();
            CameraService = null;
            EventReceiver = null;
            if (cameraService != null)
                cameraService.Release();
        }
    }
}
