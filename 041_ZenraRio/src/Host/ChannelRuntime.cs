using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using CommonTools.DataQueue;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.Frames;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.Services;
using Gardalor.Tour;
using GardalorServer;
using ChannelStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;

// The server's channel runtime as RealTimeChannelsManager, ChannelAnalyserManager and ChannelAnalyserFactory call it
// (missing from the repository, written from the callers): the channel analyser that runs the plug-ins' analysts on a
// channel's decoded frames, the decoding of the channels' frames (066's decoders; MJPEG through the framework's JPEG
// decoder), the archive's frame queues, and the analysts' tool set (the channels' event receiver and command processor are 013's).

/// <summary>A channel whose device pushes its streams to the server (the push subsystem hands them in).</summary>
public class PushCameraServiceProvider : CameraServiceProvider
{
    public PushCameraServiceProvider(Gardalor.Config.ConfigProviding.IServerForChannelResolver resolver, PushSubsystem pushSubsystem,
        ConnectionParameters connectionParameters, SubStreamParameters subStreamParameters)
    {
        ConnectionParameters = connectionParameters;
    }

    public ConnectionParameters ConnectionParameters { get; private set; }

    public override IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state)
    {
        var result = new CompletedResult(state);
        callback?.Invoke(result);
        return result;
    }

    public override Gardalor.IpDevices.DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult) => new Gardalor.IpDevices.DeviceCapabilities(string.Empty);

    public override void SendSound(Gardalor.Frames.Sound.RawSoundFrame frame)
    {
    }

    private sealed class CompletedResult : IAsyncResult
    {
        public CompletedResult(object state)
        {
            AsyncState = state;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

        public bool CompletedSynchronously => true;

        public bool IsCompleted => true;
    }
}

/// <summary>The server's device registry (its plug-in host's).</summary>
internal static class SecurityContextFactory
{
    public static DeviceRegistry GetDeviceRegistry() => PluginHost.GetInstance().Registry;
}

/// <summary>The server's distribution of events, and the state of its licence's key session.</summary>
internal static class EventDistributor
{
    public static object CreateGuardantSession() => null;

    public static void DistributeCoreEvent(CoreEvent coreEvent) => ServerContext.DistributeCoreEvent(coreEvent);

    /// <summary>The server runs as a replication server only when its configuration says so; the channels' code asks here.</summary>
    public static bool IsReplicationEnabled() => false;
}

/// <summary>The channels' counters that the server keeps while they run.</summary>
public class PerformanceRegistry
{
    private static readonly PerformanceRegistry Instance = new PerformanceRegistry();
    private readonly Dictionary<Guid, Tuple<ChannelPerformanceCounter, ChannelStatusSnapshot>> _channels = new Dictionary<Guid, Tuple<ChannelPerformanceCounter, ChannelStatusSnapshot>>();

    public static PerformanceRegistry GetInstance() => Instance;

    public void InitChannelCounters(Guid channelId, ChannelPerformanceCounter counter, ChannelStatusSnapshot snapshot)
    {
        lock (_channels)
            _channels[channelId] = Tuple.Create(counter, snapshot);
    }

    public void DeleteChannel(Guid channelId)
    {
        lock (_channels)
            _channels.Remove(channelId);
    }

    public ChannelStatusSnapshot GetSnapshot(Guid channelId)
    {
        lock (_channels)
        {
            Tuple<ChannelPerformanceCounter, ChannelStatusSnapshot> entry;
            return _channels.TryGetValue(channelId, out entry) ? entry.Item2 : null;
        }
    }
}

/// <summary>What a channel analyser has done: frames decoded and analysed, events raised, analysts running.</summary>
public class ChannelStatusSnapshot
{
    private long _decodedFrames;
    private long _analysedFrames;
    private long _events;

    public long DecodedFrames => Interlocked.Read(ref _decodedFrames);

    public long AnalysedFrames => Interlocked.Read(ref _analysedFrames);

    public long Events => Interlocked.Read(ref _events);

    public int RunningAnalysts { get; internal set; }

    internal void AddDecoded() => Interlocked.Increment(ref _decodedFrames);

    internal void AddAnalysed() => Interlocked.Increment(ref _analysedFrames);

    internal void AddEvent() => Interlocked.Increment(ref _events);
}

/// <summary>Overload counters of the server's queues (the analysers' queues count the frames they had to drop).</summary>
public static class DataQueueBase<T>
{
    public static int AnalyserOverloadCounter;

    public static int ClientServerOverloadCounter;

    public static void ClearAnalyserOverloadCounter() => AnalyserOverloadCounter = 0;
}

namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// The engine of the scheduled reports that the analysts make (each analyst's own GenerateReportAsync), in the
    /// namespace that its callers name (ChannelAnalyserFactory's using, 005's MotionDetectionAndPtzTest). The factory
    /// hands it to each channel analyser it makes, which gives it its channel; the server's send-report action asks it
    /// for a channel's report of an analyst.
    /// </summary>
    public class ScheduledReportEngine
    {
        private readonly Dictionary<Guid, ChannelAnalyser2> _channels = new Dictionary<Guid, ChannelAnalyser2>();

        /// <summary>The analyser whose analysts make the channel's reports (the last one made for the channel).</summary>
        public void AddChannel(ChannelAnalyser2 analyser)
        {
            lock (_channels)
                _channels[analyser.ChannelId] = analyser;
        }

        /// <summary>The report of the channel's analyst (by its id) for the settings' form and period.</summary>
        public System.Threading.Tasks.Task<IScheduledReportResult> GenerateReportAsync(Guid channelId, Guid analystId, IScheduledReportSettings settings,
            CancellationToken token)
        {
            ChannelAnalyser2 analyser;
            lock (_channels)
                _channels.TryGetValue(channelId, out analyser);
            var generator = analyser == null ? null
                : analyser.Analysts.OfType<IScheduledReportGenerator>().FirstOrDefault(a => a.GetType().GUID == analystId);
            if (generator == null)
                throw new GardalorException("Channel " + channelId + " runs no analyst " + analystId + " that makes reports");
            return generator.GenerateReportAsync(settings, token);
        }
    }
}

/// <summary>A channel analyser as the server finds it (ChannelAlias).</summary>
public interface ChannelAnalyserReference
{
    Guid ChannelId { get; }
}

namespace Gardalor.DecodingProviding
{
    /// <summary>A consumer's wish for a stream's decoded frames: what it needs and how many it buffers.</summary>
    public class DecodingRequest
    {
        public DecodingRequest(Guid consumerId, VideoRequiredTypes requiredTypes, int bufferSize)
        {
            ConsumerId = consumerId;
            RequiredTypes = requiredTypes;
            BufferSize = bufferSize;
            Parameters = new DecodingParameters();
        }

        public Guid ConsumerId { get; private set; }

        public VideoRequiredTypes RequiredTypes { get; private set; }

        public int BufferSize { get; private set; }

        public DecodingParameters Parameters { get; private set; }
    }

    public class DecodingParameters
    {
        public AdditionalDecodingInfo AdditionalDecodingInfo { get; set; }
    }
}

/// <summary>Where a consumer gets a stream's decoded frames (BGR24 pictures), the newest ones while it keeps up.</summary>
public class DecodingSink
{
    private readonly DataQueue<ImageData> _frames;

    public DecodingSink(int bufferSize)
    {
        BufferSize = bufferSize;
        _frames = new DataQueue<ImageData>(bufferSize);
    }

    public int BufferSize { get; private set; }

    public bool IsStopped { get; set; }

    public void Push(ImageData image)
    {
        if (IsStopped)
            return;
        if (_frames.Count >= BufferSize)
        {
            _frames.Dequeue(0);
            Interlocked.Increment(ref DataQueueBase<FrameRef>.AnalyserOverloadCounter);
        }
        _frames.Enqueue(image);
    }

    public ImageData Take(int timeoutMs) => _frames.Dequeue(timeoutMs);
}

/// <summary>A reserved channel's frames: the channel's while the server has switched it to reserve.</summary>
public class ReservedFramesProvider : IRawFramesProvider
{
    private readonly RealTimeCameraChannel _channel;

    public ReservedFramesProvider(RealTimeCameraChannel channel)
    {
        _channel = channel;
    }

    public void AttachFrameQueue(ChannelStreamTypes streamType, Guid queueId, IQueueWriter<FrameRef> queue) => _channel.AttachFrameQueue(streamType, queueId, queue);

    public void DetachFrameQueue(ChannelStreamTypes streamType, Guid queueId) => _channel.DetachFrameQueue(streamType, queueId);
}

/// <summary>
/// Decodes a stream's frames on its own thread as they come and hands the pictures (BGR24) to the consumer's sink:
/// MJPEG through the framework's JPEG decoder, MPEG-4 and H.264 through 066's decoder service.
/// </summary>
public class CpuSyncDistributor : IDisposable
{
    private readonly IRawFramesProvider _provider;
    private readonly ChannelStreamTypes _streamType;
    private readonly DecodingSink _sink;
    private readonly Guid _queueId = Guid.NewGuid();
    private readonly DataQueue<FrameRef> _queue = new DataQueue<FrameRef>(4);
    private readonly IDecoderService _decoders = new DecoderService();
    private readonly Thread _thread;
    private volatile bool _stopped;
    private DecoderBase _decoder;
    private FrameEncodingFormats _decoderFormat;

    public CpuSyncDistributor(IRawFramesProvider provider, ChannelStreamTypes streamType, DecodingRequest request, DecodingSink sink)
    {
        _provider = provider;
        _streamType = streamType;
        _sink = sink;
        _thread = new Thread(Run) { IsBackground = true, Name = "Decoding " + request.ConsumerId };
        _thread.Start();
        _provider.AttachFrameQueue(streamType, _queueId, _queue);
    }

    public ChannelStatusSnapshot Snapshot { get; set; }

    private void Run()
    {
        while (!_stopped)
        {
            var frame = _queue.Dequeue(200);
            if (frame == null)
                continue;
            using (frame)
            {
                try
                {
                    var image = Decode(frame.FrameWrapper.Frame);
                    if (image != null)
                    {
                        Snapshot?.AddDecoded();
                        _sink.Push(image);
                    }
                }
                catch (Exception e)
                {
                    ErrorLog.LogException(e, "Decoding a frame of " + _streamType);
                }
            }
        }
    }

    private ImageData Decode(RawFrame frame)
    {
        var bytes = frame.UndecodedRefData;
        if (bytes == null || bytes.Length == 0)
            return null;
        if (frame is Gardalor.Frames.Video.RawMJPEGFrame)
            return FrameDecodingService.DecodeJpeg(bytes, frame.TimeStamp);
        var format = frame is Gardalor.Frames.Video.RawH264Frame ? FrameEncodingFormats.H264_I
            : frame is Gardalor.Frames.Video.RawMPEG4Frame ? FrameEncodingFormats.MPEG4_I : FrameEncodingFormats.Undefined;
        if (format == FrameEncodingFormats.Undefined)
            return null;
        if (_decoder == null || _decoderFormat != format)
        {
            _decoder = _decoders.CreateDecoderFromSource(new DecodingSource(format), new DecodingSubscriberParams(McPixelFormats.BGR24, IppScaleQuality.Linear, Int32Size.Empty));
            _decoderFormat = format;
        }
        var wanted = VideoRequiredTypes.Image;
        var decoded = new DecodedFrame2();
        var converted = new ConvertedFrame();
        var method = _decoder.GetType().GetMethod("TryDecodeFrame");
        var args = new object[] { bytes, wanted, decoded, converted, Int32Size.Empty };
        if (!(bool)method.Invoke(_decoder, args))
            return null;
        converted = (ConvertedFrame)args[3];
        if (converted.Data == null || converted.AlignedWidth == 0)
            return null;
        return new ImageData(converted.AlignedWidth, converted.AlignedHeight, converted.Data, frame.TimeStamp, 24, converted.AlignedWidth * 3);
    }

    public void Stop() => _sink.IsStopped = true;

    public void Dispose()
    {
        _stopped = true;
        _provider.DetachFrameQueue(_streamType, _queueId);
        _queue.Dispose();
    }
}

/// <summary>Decodes a stream's sound frames to 16-bit PCM (066's sound decoders) for the sound processor.</summary>
public class CpuAsyncDistributor : IDisposable
{
    private readonly IRawFramesProvider _provider;
    private readonly ChannelStreamTypes _streamType;
    private readonly Guid _queueId = Guid.NewGuid();
    private readonly DataQueue<FrameRef> _queue = new DataQueue<FrameRef>(16);
    private readonly IDecoderService _decoders = new DecoderService();
    private volatile bool _stopped;
    private Gardalor.Sound.SoundDecoder _decoder;

    public CpuAsyncDistributor(IRawFramesProvider provider, ChannelStreamTypes streamType)
    {
        _provider = provider;
        _streamType = streamType;
        new Thread(Run) { IsBackground = true, Name = "Sound decoding " + streamType }.Start();
        _provider.AttachFrameQueue(streamType, _queueId, _queue);
    }

    public event Action<byte[]> PcmDecoded;

    private void Run()
    {
        while (!_stopped)
        {
            var frame = _queue.Dequeue(200);
            if (frame == null)
                continue;
            using (frame)
            {
                var sound = frame.FrameWrapper.Frame as Gardalor.Frames.Sound.RawSoundFrame;
                if (sound == null)
                    continue;
                try
                {
                    _decoder = _decoders.CreateSoundDecoderFromFrameEx(_decoder, sound);
                    var pcm = _decoder == null ? null : _decoder.Decode(sound);
                    if (pcm != null)
                        PcmDecoded?.Invoke(pcm);
                }
                catch (Exception e)
                {
                    ErrorLog.LogException(e, "Decoding sound of " + _streamType);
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

/// <summary>The decoding path of the channels (the server's, the configurator's motion test): the frame decoding service's CPU distributors.</summary>
public static class FrameDecodingServiceExtensions
{
    public static CpuSyncDistributor CreateCpuSyncDistributor(this IFrameDecodingService service, IRawFramesProvider provider, ChannelStreamTypes streamType, DecodingRequest request) =>
        new CpuSyncDistributor(provider, streamType, request, ChannelAnalyser2.GetDecodingSink(request));

    public static CpuAsyncDistributor CreateCpuAsyncDistributor(this FrameDecodingService service, IRawFramesProvider provider, ChannelStreamTypes streamType, DecodingRequest request) =>
        new CpuAsyncDistributor(provider, streamType);
}

/// <summary>A channel's sound: its decoded PCM (the sound distributors attached to it).</summary>
public class SoundProcessor : IDisposable
{
    private readonly List<CpuAsyncDistributor> _distributors = new List<CpuAsyncDistributor>();
    private long _pcmBytes;

    public Guid Id { get; } = Guid.NewGuid();

    public long PcmBytes => Interlocked.Read(ref _pcmBytes);

    public void AttachDistributor(CpuAsyncDistributor distributor)
    {
        distributor.PcmDecoded += pcm => Interlocked.Add(ref _pcmBytes, pcm.Length);
        lock (_distributors)
            _distributors.Add(distributor);
    }

    public void Dispose()
    {
        lock (_distributors)
        {
            foreach (var distributor in _distributors)
                distributor.Dispose();
            _distributors.Clear();
        }
    }
}

/// <summary>The archive's queues of a channel's video: the frames go to the archive writer.</summary>
public class AnalyserFrameQueues
{
    private readonly Guid _mainId = Guid.NewGuid();
    private readonly Guid _altId = Guid.NewGuid();

    public AnalyserFrameQueues(IQueueWriter<FrameRef> main, IQueueWriter<FrameRef> alt)
    {
        MainArchVideoFrameQueue = main;
        AltArchVideoFrameQueue = alt;
    }

    public IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; private set; }

    public IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; private set; }

    public Guid GetMainArchiveId() => _mainId;

    public Guid GetAltArchiveId() => _altId;
}

/// <summary>Whether the channel records (its analyser's archive controller).</summary>
public class ChannelArchiveController
{
    public bool IsRecording { get; set; } = true;
}

/// <summary>A channel analyser's switches (enabled; frames let go of as soon as they are analysed).</summary>
public class ChannelAnalyserSettings
{
    public bool IsEnabled { get; set; } = true;

    /// <summary>The frames are let go of as soon as the analysts have had them.</summary>
    public bool IsReleasingFramesAfterAnalyse;

    /// <summary>The analyser runs a test outside the server (the configurator's motion tests, which give it no archive writer).</summary>
    public bool IsTestMode { get; set; }

    /// <summary>The analyser runs without the server's configuration (the motion tests give it empty config readers).</summary>
    public bool IsStandaloneMode { get; set; }
}

/// <summary>The base of a channel's analyser: its analysts' settings are applied again when the configuration changes them.</summary>
public abstract class ChannelAnalyser : IDisposable
{
    public abstract void RestartAnalysts(List<Guid> changedAnalysts);

    public abstract void Dispose();
}

/// <summary>
/// The analyser of a channel: it runs the analysts of the plug-ins attached to the channel on its decoded frames (each
/// in its pixel format, with a motion map and a background when it wants them, not more often than it asks), gives
/// their events to the channel, archives the channel's frames and events, and hands plug-in commands to its analysts.
/// </summary>
public class ChannelAnalyser2 : ChannelAnalyser, ChannelAnalyserReference, Gardalor.ClientServer.IChannelPluginCommandTarget
{
    private static readonly Dictionary<Guid, DecodingSink> DecodingSinks = new Dictionary<Guid, DecodingSink>();
    private static readonly List<ChannelAnalyser2> Live = new List<ChannelAnalyser2>();
    private static int _incomingFrames;
    private static int _pushedFrames;
    private static int _currentFrames;

    private readonly SecChannel _channel;
    private readonly ArchiveWriter _archiveWriter;
    private readonly ServerEventReceiver _eventReceiver;
    private readonly IPluginAnalystToolSet _toolSet;
    private readonly IChannelsConfigReader _channelsConfigReader;
    private readonly List<RunningAnalyst> _analysts = new List<RunningAnalyst>();
    private readonly DataQueue<FrameRef> _mainArchive = new DataQueue<FrameRef>(64);
    private readonly DataQueue<FrameRef> _altArchive = new DataQueue<FrameRef>(64);
    private readonly DataQueue<FrameRef> _soundArchive = new DataQueue<FrameRef>(64);
    private readonly DataQueue<CoreEvent> _events = new DataQueue<CoreEvent>(1000);
    private readonly List<Thread> _threads = new List<Thread>();
    private readonly ChannelArchiveController _archiveController = new ChannelArchiveController();
    private volatile bool _stopped;
    private volatile bool _analysing;
    private Thread _analysis;
    private MotionDetector _motionDetector;
    private BackgroundImage _background;

    private ChannelAnalyser2(SecChannel channel, ArchiveWriter archiveWriter, ServerEventReceiver eventReceiver, IPluginAnalystToolSet toolSet, IChannelsConfigReader channelsConfigReader)
    {
        _channel = channel;
        _archiveWriter = archiveWriter;
        _eventReceiver = eventReceiver;
        _toolSet = toolSet;
        _channelsConfigReader = channelsConfigReader;
        DecodingSink = new DecodingSink(3);
        SoundProcessor = new SoundProcessor();
        Settings = new ChannelAnalyserSettings();
        StatusSnapshot = new ChannelStatusSnapshot();
        StartThread(ArchiveFrames, "Archive " + channel.Id);
        StartThread(ArchiveEvents, "Events " + channel.Id);
        lock (Live)
            Live.Add(this);
    }

    /// <summary>The analysers that exist now.</summary>
    public static List<ChannelAnalyser2> All
    {
        get { lock (Live) return Live.ToList(); }
    }

    /// <summary>The ids of the analysts running on the channel.</summary>
    public List<Guid> AnalystIds
    {
        get { lock (_analysts) return _analysts.Select(a => a.Id).ToList(); }
    }

    public static ChannelAnalyser2 CreateAnalyser(SecChannel secChannel, ChannelAnalyserState state, ArchiveWriter archiveWriter, ArchiveSynchronizer archiveSynchronizer,
        ServerEventReceiver serverEventReceiver, bool isReserved, IReplicationArchiveProvider replicationArchiveProvider, IPluginAnalystToolSet pluginAnalystToolSet,
        IMultiServerConfigReader multiServerConfigReader, IChannelsConfigReader channelsConfigReader, ScheduledReportEngine scheduledReportEngine)
    {
        var analyser = new ChannelAnalyser2(secChannel, archiveWriter, serverEventReceiver, pluginAnalystToolSet, channelsConfigReader)
        {
            IsReserved = isReserved,
            ScheduledReportEngine = scheduledReportEngine,
        };
        scheduledReportEngine?.AddChannel(analyser);
        return analyser;
    }

    /// <summary>The engine that asks the channel's analysts for their scheduled reports (the factory's, one for the server's analysers).</summary>
    public ScheduledReportEngine ScheduledReportEngine { get; private set; }

    #region Counters of all analysers

    public static bool IssueDetected { get; set; }

    public static int IncomingFramesCount => _incomingFrames;

    public static int PushedFramesCount => _pushedFrames;

    public static int GetCurrentFramesCount() => _currentFrames;

    public static void RegisterDecodingRequest(DecodingRequest request, DecodingSink sink)
    {
        lock (DecodingSinks)
            DecodingSinks[request.ConsumerId] = sink;
    }

    internal static DecodingSink GetDecodingSink(DecodingRequest request)
    {
        lock (DecodingSinks)
        {
            DecodingSink sink;
            return DecodingSinks.TryGetValue(request.ConsumerId, out sink) ? sink : new DecodingSink(request.BufferSize);
        }
    }

    #endregion

    public Guid Id { get; } = Guid.NewGuid();

    public Guid ChannelId => _channel.Id;

    public bool IsReserved { get; private set; }

    public Guid DecodingConsumerId { get; } = Guid.NewGuid();

    public DecodingSink DecodingSink { get; private set; }

    public CpuSyncDistributor SyncDistributor { get; set; }

    public SoundProcessor SoundProcessor { get; private set; }

    public IQueueWriter<FrameRef> SoundFrameQueue => _soundArchive;

    public IQueueWriter<CoreEvent> EventQueue => _events;

    public ChannelStatusSnapshot StatusSnapshot { get; private set; }

    public ChannelAnalyserSettings Settings { get; private set; }

    public ChannelArchiveController GetArchiveController() => _archiveController;

    public AnalyserFrameQueues GetFrameQueues() => new AnalyserFrameQueues(_mainArchive, _altArchive);

    /// <summary>The analysts running on the channel (their types).</summary>
    public IEnumerable<VideoAnalyst> Analysts
    {
        get { lock (_analysts) return _analysts.Select(a => a.Analyst).ToList(); }
    }

    /// <summary>Creates the channel's analysts (a stop keeps them for the next start) and starts the analysis of its decoded frames.</summary>
    public void Start()
    {
        if (SyncDistributor != null)
            SyncDistributor.Snapshot = StatusSnapshot;
        if (!_analysing && _analysis != null)
        {
            _analysis.Join();
            lock (_threads)
                _threads.Remove(_analysis);
        }
        lock (_analysts)
        {
            DecodingSink.IsStopped = false;
            if (_analysing)
                return;
            foreach (var analystId in _channel.AttachedAnalysts.Where(id => _analysts.All(a => a.Id != id)))
            {
                var analyst = CreateAnalyst(analystId);
                if (analyst != null)
                    _analysts.Add(analyst);
            }
            StatusSnapshot.RunningAnalysts = _analysts.Count;
            _analysing = true;
        }
        _analysis = StartThread(Analyse, "Analysis " + _channel.Id);
    }

    private RunningAnalyst CreateAnalyst(Guid analystId)
    {
        AnalystRegInfo info;
        if (!SecurityContextFactory.GetDeviceRegistry().Analysts.TryGetValue(analystId, out info))
        {
            Logger.LogError("Channel " + _channel.Id + ": no analyst " + analystId + " is registered");
            return null;
        }
        VideoAnalyst analyst = null;
        try
        {
            analyst = (VideoAnalyst)Activator.CreateInstance(info.AnalystType, true);
            analyst.GenerateEvent = (rawEvent, alarm) =>
            {
                StatusSnapshot.AddEvent();
                _eventReceiver.ReceiveEvent(rawEvent);
            };
            analyst.ReplaceMotionDetector = detector => _motionDetector = detector;
            var environment = new PluginEnvironment
            {
                pluginSettings = GetSettings(analystId),
                channelSettings = new AnalystEnvironment { perspectiveSettings = ChannelConfig().PerspectiveSettings }
            };
            analyst.Initialize(_channel.Id, _toolSet, environment);
            return new RunningAnalyst(analystId, analyst);
        }
        catch (Exception e)
        {
            Logger.LogException(e, "Channel " + _channel.Id + ": analyst " + info.AnalystType.FullName + " did not start");
            IssueDetected = true;
            try
            {
                analyst?.Dispose();
            }
            catch (Exception disposeError)
            {
                Logger.LogException(disposeError, "Disposing the analyst that did not start");
            }
            return null;
        }
    }

    /// <summary>The channel as the configuration holds it now (the configurator's settings of it).</summary>
    private SecChannel ChannelConfig()
    {
        var full = _channelsConfigReader.FindChannelConfig(_channel.Id);
        return full == null ? _channel : full.ChDef;
    }

    /// <summary>The analyst's settings: the channel's (SecChannel.AnalystsSettings) and the general ones of the configuration.</summary>
    private PluginSettings GetSettings(Guid analystId)
    {
        var settings = new PluginSettings();
        var chDef = ChannelConfig();
        byte[] bytes;
        if (chDef.AnalystsSettings.TryGetValue(analystId, out bytes))
            settings.channelSpecificSettings = Gardalor.Util.SerializationHelper.TryDeserialize(bytes);
        var general = _toolSet.ConfigReader == null ? null : _toolSet.ConfigReader.FindGeneralPluginSettings(analystId);
        settings.generalSettings = general;
        return settings;
    }

    public override void RestartAnalysts(List<Guid> changedAnalysts)
    {
        List<RunningAnalyst> analysts;
        lock (_analysts)
            analysts = _analysts.Where(a => changedAnalysts.Contains(a.Id)).ToList();
        foreach (var running in analysts)
        {
            try
            {
                running.Analyst.SetSettings(_channel.Id, null, GetSettings(running.Id));
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Channel " + _channel.Id + ": new settings of analyst " + running.Id);
            }
        }
    }

    private void Analyse()
    {
        while (_analysing && !_stopped)
        {
            var image = DecodingSink.Take(200);
            if (image == null)
                continue;
            Interlocked.Increment(ref _incomingFrames);
            Interlocked.Increment(ref _currentFrames);
            try
            {
                AnalyseFrame(image);
            }
            finally
            {
                Interlocked.Decrement(ref _currentFrames);
            }
        }
    }

    private void AnalyseFrame(ImageData image)
    {
        List<RunningAnalyst> analysts;
        lock (_analysts)
            analysts = _analysts.ToList();
        if (analysts.Count == 0 || !Settings.IsEnabled)
            return;
        var detector = _motionDetector ?? (_motionDetector = new BlockMotionDetector());
        var motionMap = detector.Detect(image.Width, image.Height, 0, image.Stride, image.Data, image.Timestamp);
        if (analysts.Any(a => a.Analyst.NeedBackground))
            _background = BlockMotionDetector.UpdateBackground(_background, image, motionMap);
        foreach (var running in analysts)
        {
            var analyst = running.Analyst;
            if (running.LastFrame != DateTime.MinValue && image.Timestamp - running.LastFrame < analyst.MinTimeBetweenFrames)
                continue;
            running.LastFrame = image.Timestamp;
            try
            {
                analyst.Process(PixelConverter.Convert(image, analyst.PixelFormat), motionMap, analyst.NeedBackground ? _background : null);
                StatusSnapshot.AddAnalysed();
                Interlocked.Increment(ref _pushedFrames);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Channel " + _channel.Id + ": analyst " + running.Id);
                IssueDetected = true;
            }
        }
    }

    private void ArchiveFrames()
    {
        while (!_stopped)
        {
            bool any = false;
            foreach (var queue in new[] { _mainArchive, _altArchive, _soundArchive })
            {
                var frame = queue.Dequeue(0);
                if (frame == null)
                    continue;
                any = true;
                using (frame)
                {
                    if (_archiveController.IsRecording && _archiveWriter != null)
                        _archiveWriter.WriteFrame(_channel.Id, frame);
                }
            }
            if (!any)
                _mainArchive.GetWaitHandle().WaitOne(100);
        }
    }

    /// <summary>The channel's events go to the server's archive of events.</summary>
    private void ArchiveEvents()
    {
        while (!_stopped)
        {
            var coreEvent = _events.Dequeue(200);
            if (coreEvent != null)
                ServerEventArchive.Instance?.Add(coreEvent);
        }
    }

    public object ExecuteCommand(Guid clientId, Guid pluginId, object command)
    {
        RunningAnalyst running;
        lock (_analysts)
            running = _analysts.FirstOrDefault(a => a.Id == pluginId);
        return running == null ? null : running.Analyst.ProcessCommand(command);
    }

    public void StopSettingDecodedFrames() => DecodingSink.IsStopped = true;

    public void StopDevicesAndPutAlarmQueueToPause()
    {
        _analysing = false;
        DecodingSink.IsStopped = true;
    }

    public void Shutdown()
    {
        _analysing = false;
        _stopped = true;
    }

    public bool Wait(int timeoutMs)
    {
        var deadline = Environment.TickCount + timeoutMs;
        foreach (var thread in _threads.ToList())
        {
            var left = deadline - Environment.TickCount;
            if (left <= 0 || !thread.Join(left))
                return false;
        }
        return true;
    }

    public void ForceStop() => Shutdown();

    public void Release() => Dispose();

    public override void Dispose()
    {
        lock (Live)
            Live.Remove(this);
        Shutdown();
        Wait(5000);
        SyncDistributor?.Dispose();
        SoundProcessor.Dispose();
        List<RunningAnalyst> analysts;
        lock (_analysts)
        {
            analysts = _analysts.ToList();
            _analysts.Clear();
        }
        foreach (var running in analysts)
        {
            try
            {
                running.Analyst.Dispose();
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Disposing analyst " + running.Id);
            }
        }
    }

    private Thread StartThread(ThreadStart start, string name)
    {
        var thread = new Thread(start) { IsBackground = true, Name = name };
        lock (_threads)
            _threads.Add(thread);
        thread.Start();
        return thread;
    }

    private sealed class RunningAnalyst
    {
        public RunningAnalyst(Guid id, VideoAnalyst analyst)
        {
            Id = id;
            Analyst = analyst;
        }

        public Guid Id { get; private set; }

        public VideoAnalyst Analyst { get; private set; }

        public DateTime LastFrame { get; set; } = DateTime.MinValue;
    }
}

/// <summary>
/// The server's own motion detector (when no plug-in replaces it): 8x8 blocks whose brightness changed by more than
/// 24 levels since the previous frame are moving; neighbouring moving blocks make one motion object.
/// </summary>
public class BlockMotionDetector : MotionDetector
{
    private const int Block = 8;
    private const int Threshold = 24;
    private byte[] _previous;

    public override MotionMap Detect(int width, int height, int offset, int stride, byte[] bgr24bytes, DateTime timestamp)
    {
        int bw = width / Block, bh = height / Block;
        var levels = new byte[bw * bh];
        for (int by = 0; by < bh; by++)
            for (int bx = 0; bx < bw; bx++)
            {
                int sum = 0;
                for (int y = by * Block; y < (by + 1) * Block; y++)
                    for (int x = bx * Block; x < (bx + 1) * Block; x++)
                    {
                        int i = offset + y * stride + x * 3;
                        sum += (bgr24bytes[i] + bgr24bytes[i + 1] * 2 + bgr24bytes[i + 2]) >> 2;
                    }
                levels[by * bw + bx] = (byte)(sum / (Block * Block));
            }
        var map = new short[height, width];
        var objects = new List<MotionObject>();
        if (_previous != null && _previous.Length == levels.Length)
        {
            var moving = new bool[levels.Length];
            for (int i = 0; i < levels.Length; i++)
                moving[i] = Math.Abs(levels[i] - _previous[i]) > Threshold;
            var seen = new bool[levels.Length];
            for (int i = 0; i < levels.Length; i++)
            {
                if (!moving[i] || seen[i])
                    continue;
                var xs = new List<short>();
                var ys = new List<short>();
                var stack = new Stack<int>();
                stack.Push(i);
                seen[i] = true;
                while (stack.Count > 0)
                {
                    int b = stack.Pop(), bx = b % bw, by = b / bw;
                    for (int y = by * Block; y < (by + 1) * Block; y++)
                        for (int x = bx * Block; x < (bx + 1) * Block; x++)
                        {
                            xs.Add((short)x);
                            ys.Add((short)y);
                            map[y, x] = (short)(objects.Count + 1);
                        }
                    foreach (var n in new[] { b - 1, b + 1, b - bw, b + bw })
                    {
                        if (n < 0 || n >= levels.Length || seen[n] || !moving[n] || (Math.Abs(n % bw - bx) > 1))
                            continue;
                        seen[n] = true;
                        stack.Push(n);
                    }
                }
                objects.Add(new MotionObject(xs.ToArray(), ys.ToArray(), (short)width, (short)height));
            }
        }
        _previous = levels;
        return new MotionMap(map, objects);
    }

    /// <summary>
    /// The background: the pixels that do not move in the frame (outside the motion map's objects) are the background
    /// (IsBackground) and go into a running average of the frames (weight 1/16 for each new one); moving ones are not
    /// learnt. The first frame starts it.
    /// </summary>
    public static BackgroundImage UpdateBackground(BackgroundImage background, ImageData image, MotionMap motionMap)
    {
        bool first = background == null || background.Background == null || background.Background.Data.Length != image.Data.Length;
        if (first)
            background = new BackgroundImage { Background = ImageData.GetDeepCopy(image), IsBackground = new bool[image.Width * image.Height] };
        var map = motionMap == null ? null : motionMap.motionObjectMap;
        var data = background.Background.Data;
        for (int y = 0; y < image.Height; y++)
            for (int x = 0; x < image.Width; x++)
            {
                bool still = map == null || map[y * map.GetLength(0) / image.Height, x * map.GetLength(1) / image.Width] == 0;
                background.IsBackground[y * image.Width + x] = still;
                if (first || !still)
                    continue;
                for (int i = y * image.Stride + x * 3, end = i + 3; i < end; i++)
                    data[i] = (byte)((data[i] * 15 + image.Data[i]) >> 4);
            }
        background.Background.Timestamp = image.Timestamp;
        return background;
    }
}

/// <summary>Converts a BGR24 picture to the pixel format that an analyst wants.</summary>
internal static class PixelConverter
{
    public static ImageData Convert(ImageData image, VAPixelFormat format)
    {
        switch (format)
        {
            case VAPixelFormat.GRAY:
            {
                var gray = new byte[image.Width * image.Height];
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        int i = y * image.Stride + x * 3;
                        gray[y * image.Width + x] = (byte)((image.Data[i] * 29 + image.Data[i + 1] * 150 + image.Data[i + 2] * 77) >> 8);
                    }
                return new ImageData(image.Width, image.Height, gray, image.Timestamp, 8, image.Width);
            }
            case VAPixelFormat.BGRA32:
            {
                var bgra = new byte[image.Width * image.Height * 4];
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        int i = y * image.Stride + x * 3, o = (y * image.Width + x) * 4;
                        bgra[o] = image.Data[i];
                        bgra[o + 1] = image.Data[i + 1];
                        bgra[o + 2] = image.Data[i + 2];
                        bgra[o + 3] = 255;
                    }
                return new ImageData(image.Width, image.Height, bgra, image.Timestamp, 32, image.Width * 4);
            }
            default:
                return ImageData.GetDeepCopy(image);
        }
    }
}

/// <summary>
/// The analysts' tool set (PreviewImageBuilder): the plug-ins' view of the configuration, the archive of events, and
/// the server's image resizing and image creation.
/// </summary>
public class PreviewImageBuilder : IPluginAnalystToolSet
{
    public PreviewImageBuilder(ICommonConfigReader commonConfigReader, IArchiveEventsReader archiveEventsReader, ImageResizer imageResizer, ImageCreator imageCreator)
    {
        ConfigReader = new ServerPluginsConfigReader(commonConfigReader);
        ArchiveEventsReader = archiveEventsReader;
        ImageResizer = imageResizer;
        ImageCreator = imageCreator;
    }

    public IPluginsConfigReader ConfigReader { get; private set; }

    public IArchiveEventsReader ArchiveEventsReader { get; private set; }

    public IImageResizer ImageResizer { get; private set; }

    public IImageCreator ImageCreator { get; private set; }
}

/// <summary>Image resizing of the analysts over the program's resize service.</summary>
public class ImageResizer : IImageResizer
{
    private static IppScaleQuality Ipp(ScaleQuality quality) => quality == ScaleQuality.Low ? IppScaleQuality.Nearest : IppScaleQuality.Linear;

    public ImageData ScaleImage(ImageData src, Size dstSize, ScaleQuality quality) => ImageResizeService.Create().DoResize(src, dstSize, Ipp(quality));

    public void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, ScaleQuality quality)
    {
        var scaled = ScaleImage(new ImageData(srcW, srcH, bgrV, DateTime.UtcNow, srcNChannels * 8, srcStride), new Size(dstW, dstH), quality);
        bgrV1 = scaled.Data;
        dstStride = scaled.Stride;
    }

    public ImageData ScaleImageWithLowQuality(ImageData originalImage, int w, int h) => ScaleImage(originalImage, new Size(w, h), ScaleQuality.Low);

    public ImageData ScaleImageWithLowQuality(ImageData originalImage, double scale) =>
        ScaleImageWithLowQuality(originalImage, (int)(originalImage.Width * scale), (int)(originalImage.Height * scale));

    public bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality) => false;

    public bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality) => false;

    public bool ZoomRegion(IReferencedImage originalImage, IReferencedImage outImage, System.Windows.Rect relativeZoomRect) => false;
}

/// <summary>Makes the analysts' referenced images over their bytes.</summary>
public class ImageCreator : IImageCreator
{
    public IReferencedImage GetReferenceImageFromReferenceBytes(DateTime timestamp, Size size, int stride, int bitPerPixel, IReferencedBytes referencedBytes) =>
        ReferencedImage.CreateReferenced(timestamp, size, stride, bitPerPixel, referencedBytes);
}

/// <summary>The configuration as the plug-ins read it: channels, general settings of a plug-in, a plug-in's settings on a channel.</summary>
public class ServerPluginsConfigReader : IPluginsConfigReader
{
    private readonly ICommonConfigReader _reader;

    public ServerPluginsConfigReader(ICommonConfigReader reader)
    {
        _reader = reader;
    }

    private CommonConfig Config => _reader.GetCommonConfig();

    public bool ConfigExists => Config != null;

    public ISecObjectDescription RootSecObjectDescription => Config?.ChannelsConfig.RootSecObject;

    public bool IsChannelExist(Guid channelId) => Config != null && Config.ChannelsConfig.GetChannel(channelId) != null;

    public object FindGeneralPluginSettings(Guid pluginId)
    {
        byte[] bytes;
        return Config != null && Config.PluginSettings.TryGetValue(pluginId, out bytes) ? Gardalor.Util.SerializationHelper.TryDeserialize(bytes) : null;
    }

    public PluginSettings GetFullPluginSettingsForChannel(Guid pluginId, Guid channelId)
    {
        var settings = new PluginSettings { generalSettings = FindGeneralPluginSettings(pluginId) };
        var channel = Config?.ChannelsConfig.GetChannel(channelId);
        byte[] bytes;
        if (channel != null && channel.AnalystsSettings.TryGetValue(pluginId, out bytes))
            settings.channelSpecificSettings = Gardalor.Util.SerializationHelper.TryDeserialize(bytes);
        return settings;
    }

    public IChannelDescription FindChannel(Guid channelGuid) => Config?.ChannelsConfig.GetChannel(channelGuid);

    public IEnumerable<IChannelDescription> GetChannels() => Config == null ? Enumerable.Empty<IChannelDescription>() : Config.ChannelsConfig.SecChannels;

    public IEnumerable<IPlanDescription> GetPlans() => Enumerable.Empty<IPlanDescription>();

    public IEnumerable<ISecObjectDescription> GetSecObjects() => RootSecObjectDescription == null ? Enumerable.Empty<ISecObjectDescription>() : new[] { RootSecObjectDescription };
}
