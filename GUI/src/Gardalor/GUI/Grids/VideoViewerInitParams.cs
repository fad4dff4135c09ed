using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI
{
    /// <summary>The renderer that the client's viewers share (the program registers it).</summary>
    public interface IGlobalRenderService
    {
    }

    /// <summary>How long the viewers hold a channel's frames back (to play it in step with its sound).</summary>
    public interface IChannelsDelayHolder
    {
    }

    /// <summary>How loud the viewers play a channel's sound.</summary>
    public interface IChannelsSoundAmplifierService
    {
    }

    /// <summary>
    /// What a video viewer works with: its channel, and the program's services that the dependency injector hands it
    /// (decoding, configuration readers, its video source, the renderer, the archive's intervals ...).
    /// </summary>
    public abstract class VideoViewerInitParams
    {
        public Guid ChannelId { get; private set; }

        public IFrameDecodingService FrameDecodingService { get; internal set; }

        public IChannelsConfigReader ChannelsConfigReader { get; internal set; }

        public IMultiServerConfigReader MultiServerConfigReader { get; internal set; }

        /// <summary>Where the viewer takes its decoded video (the program's provider).</summary>
        public object VideoSource { get; internal set; }

        /// <summary>The program's own services for the viewers (sound, delays, events ... as the program has them).</summary>
        public IList<object> ProgramServices { get; internal set; }

        public IGlobalRenderService GlobalRenderService { get; internal set; }

        public IArchiveIntervalsProvider ArchiveIntervalsProvider { get; internal set; }

        public IArchiveEventsReader ArchiveEventsReader { get; internal set; }

        public IRtChannelsProvider RtChannelsProvider { get; internal set; }

        public virtual void SetChannelId(Guid channelId)
        {
            ChannelId = channelId;
        }
    }

    /// <summary>What an archive viewer works with; the programs say what their viewers offer by overriding.</summary>
    public class ArchiveViewerInitParams : VideoViewerInitParams
    {
        /// <summary>The channel's settings (set by the program when it sets the channel).</summary>
        protected SecChannel ChDef { get; set; }

        public virtual SecChannel SecChannel
        {
            get { return ChDef; }
        }

        public virtual string ChannelName
        {
            get { return ChDef == null ? string.Empty : ChDef.Name; }
        }

        public virtual bool CanUseDeviceArchive
        {
            get { return ChDef != null && ChDef.IsUseDeviceArchive; }
        }

        public virtual Guid DevTypeId
        {
            get { return ChDef == null ? Guid.Empty : ChDef.DevTypeId; }
        }

        public virtual List<double> PlaybackSpeedsList
        {
            get { return new List<double> { 0.25, 0.5, 1, 2, 4, 8 }; }
        }

        public virtual string UserName
        {
            get { return string.Empty; }
        }

        public virtual bool IsArchiveDisabled
        {
            get { return ChDef == null || !ChDef.ArchiveEnabled; }
        }

        public virtual IArchiveExportable ArchiveExportable
        {
            get { return null; }
        }

        public virtual bool ArchiveExportAvailable
        {
            get { return ArchiveExportable != null; }
        }

        public virtual bool IsScreenshotEnable
        {
            get { return true; }
        }

        public virtual bool IsSoundReceivingEnabled
        {
            get { return ChDef != null && ChDef.IsSoundOn; }
        }
    }

    /// <summary>
    /// Hands the program's services to the viewers' params: the program makes it once at its start (InitSingleton), the
    /// viewers' params are then given them by InjectDependencies. The services that differ between the programs (the
    /// video source, the sound and event services) are kept as the program passes them.
    /// </summary>
    public class VideoViewerInitParamsDependencyInjector
    {
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly object _videoSource;
        private readonly List<object> _programServices;
        private readonly IGlobalRenderService _globalRenderService;
        private readonly IArchiveIntervalsProvider _archiveIntervalsProvider;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly IArchiveEventsReader _archiveEventsReader;
        private readonly IRtChannelsProvider _rtChannelsProvider;

        public VideoViewerInitParamsDependencyInjector(IFrameDecodingService frameDecodingService, IChannelsConfigReader channelsConfigReader,
            object videoSource, object programService1, object programService2, IGlobalRenderService globalRenderService, object programService3,
            IArchiveIntervalsProvider archiveIntervalsProvider, IMultiServerConfigReader multiServerConfigReader,
            IArchiveEventsReader archiveEventsReader, IRtChannelsProvider rtChannelsProvider)
        {
            _frameDecodingService = frameDecodingService;
            _channelsConfigReader = channelsConfigReader;
            _videoSource = videoSource;
            _programServices = new List<object> { programService1, programService2, programService3 };
            _programServices.RemoveAll(s => s == null);
            _globalRenderService = globalRenderService;
            _archiveIntervalsProvider = archiveIntervalsProvider;
            _multiServerConfigReader = multiServerConfigReader;
            _archiveEventsReader = archiveEventsReader;
            _rtChannelsProvider = rtChannelsProvider;
        }

        public static VideoViewerInitParamsDependencyInjector Instance { get; private set; }

        public static void InitSingleton(VideoViewerInitParamsDependencyInjector injector)
        {
            Instance = injector;
        }

        public void InjectDependencies(VideoViewerInitParams initParams)
        {
            initParams.FrameDecodingService = _frameDecodingService;
            initParams.ChannelsConfigReader = _channelsConfigReader;
            initParams.VideoSource = _videoSource;
            initParams.ProgramServices = _programServices.AsReadOnly();
            initParams.GlobalRenderService = _globalRenderService;
            initParams.ArchiveIntervalsProvider = _archiveIntervalsProvider;
            initParams.MultiServerConfigReader = _multiServerConfigReader;
            initParams.ArchiveEventsReader = _archiveEventsReader;
            initParams.RtChannelsProvider = _rtChannelsProvider;
        }
    }
}
