using System;
using System.Collections.Generic;
using System.Reflection;
using Dalledor.Diagnostics.Logs;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Video;
using Recar2.Algorithms;
using Recar2.Protection;

// Contracts and small types of the Recar2 kernel (Recar2.Core) that the repository does not hold, written from
// their callers in 018 and 067: the video channel as callers see it, its features and context, the kernel's
// features and initialization parameters, and the kernel's enumerations.
namespace Recar2.Core
{
    /// <summary>A video channel of the kernel as its callers see it.</summary>
    public interface IVideoChannel
    {
        int Id { get; }

        string ChannelName { get; set; }

        string FullName { get; }

        ILog Log { get; }

        ChannelIntend Intended { get; }

        VideoChannelGroup Group { get; set; }

        IVideoSource VideoSource { get; }

        VideoSourceInfo VideoSourceInfo { get; set; }

        bool IsWorking { get; }

        bool IsColorImageEnabled { get; set; }

        VideoChannelFeatures Features { get; }

        event EventHandler<ChannelMatrixUpdatedEventArgs> MatrixUpdated;

        event EventHandler<MotionDetectedEventArgs> MotionDetected;

        event EventHandler<RecognizedEventArgs> NumberRecognized;

        void SetVideoSource(VideoSourceInfo videoSourceInfo);

        void SetMotionState(bool state);

        void RegisterFeature(IVideoChannelFeature feature);
    }

    /// <summary>The kernel as its channel groups see it.</summary>
    internal interface IVideoChannelContainer
    {
        IReadOnlyList<VideoChannel> VideoChannels { get; }
    }

    /// <summary>What a channel feature may use of its channel.</summary>
    public interface IVideoChannelContext : IDisposable
    {
        event EventHandler VideoChannelStarted;

        event EventHandler VideoChannelStopped;

        ILog Log { get; }

        int VideoChannelId { get; }

        string VideoChannelName { get; }

        IVideoSource VideoSource { get; }

        bool IsColorImageEnabled { get; }

        Matrix Matrix { get; }

        ColorMatrix ColorMatrix { get; }

        bool IsWorking { get; }

        Action<SignalLostEventArgs> OnSignalLost { get; }

        Action OnSignalReceived { get; }
    }

    public interface IVideoChannelFeature
    {
        string Name { get; }
    }

    /// <summary>A feature that sees each frame before the channel raises MatrixUpdated.</summary>
    public interface IVideoChannelPreProcessFeature : IVideoChannelFeature
    {
        void OnMatrixUpdated(MatrixUpdatedEventArgs args);
    }

    /// <summary>A feature that sees each frame after the channel raised MatrixUpdated.</summary>
    public interface IVideoChannelPostProcessFeature : IVideoChannelFeature
    {
        void OnMatrixUpdated(MatrixUpdatedEventArgs args);
    }

    /// <summary>A feature with settings saved with the channel.</summary>
    public interface IVideoChannelConfigurationFeature : IVideoChannelFeature
    {
        void Load(Dalledor.Storage.IObjectStorageReader reader);

        void Save(Dalledor.Storage.IObjectStorageWriter writer);

        void SetDefaults();
    }

    /// <summary>A video source that is told of the channel's decisions.</summary>
    public interface IVSDecisionReceiver
    {
        void ProcessDecison(Decision decision);
    }

    /// <summary>A feature of the whole kernel, started and stopped with it and given every channel frame.</summary>
    public interface IKernelFeature
    {
        void Start();

        void Stop();

        void PushMatrix(ChannelMatrixUpdatedEventArgs args);
    }

    /// <summary>How a channel learns that there is motion in front of the camera.</summary>
    public enum MotionDetectMethod
    {
        None,
        VideoProcessing,
        ExternalPlugin,
        VideoProcessingOrExternalPlugin,
        External,
    }

    /// <summary>Which repeated decision of the same plate is blocked.</summary>
    public enum BlockByPrevDecisionMode
    {
        None,
        First,
    }

    /// <summary>What a vehicle moving in a direction does: enters, exits, or not known.</summary>
    public enum VehicleDirection
    {
        Undefined,
        Entry,
        Exit,
    }

    /// <summary>How far a process unit got on its frames, in order.</summary>
    public enum ProcessUnitStage
    {
        NotActive,
        Unknown,
        NoMotion,
        Motion,
        Locate,
        Recognition,
        Decision,
    }

    public enum EventArgPriority
    {
        NormalPriority,
        LowPriority,
    }

    /// <summary>The kernel's start parameters, filled by the SDK front.</summary>
    public sealed class KernelInitializationParameters
    {
        public Assembly VersionAssembly { get; set; }

        public bool UseIntegratedLogSubsystem { get; set; }

        public string LogDirectory { get; set; }

        public bool LogSystemInfo { get; set; } = true;

        public IProtectionService ProtectionService { get; set; }

        public ProgramKind ProgramKind { get; set; }

        public bool AllowRemoteKeys { get; set; }

        public IProtectionActivateController ProtectionActivateController { get; set; }

        public string LicenseFileLocation { get; set; }

        public bool IsTablet { get; set; }

        public int VideoProcessChannelCount { get; set; }

        public int VideoOnlyViewChannelCount { get; set; }

        public int ImageProcessChannelCount { get; set; }

        public IKnownPlatesListProvider KnownPlatesListProvider { get; set; }

        public bool DenormalizeToCyrillic { get; set; }
    }

    /// <summary>Logs, once a minute while the kernel lives, what each channel does.</summary>
    internal sealed class KernelWorkReporter : IDisposable
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();
        private readonly Kernel _kernel;
        private readonly System.Threading.Timer _timer;

        public KernelWorkReporter(Kernel kernel)
        {
            _kernel = kernel ?? throw new ArgumentNullException(nameof(kernel));
            _timer = new System.Threading.Timer(_ => Report(), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
        }

        private void Report()
        {
            foreach (var channel in _kernel.VideoChannels)
            {
                var unit = channel.ProcessUnit;
                Log.Info(unit == null
                    ? $"{channel.FullName}: {channel.FpsCounter.Fps} fps."
                    : $"{channel.FullName}: {channel.FpsCounter.Fps} fps, {unit.BestAverageStateAsString}, {unit.PerformanceData}.");
            }
        }

        public void Dispose() => _timer.Dispose();
    }

    /// <summary>Counts the frames queued for a process unit and those the full queue dropped.</summary>
    internal sealed class FrameQueuePerformanceCounter
    {
        private readonly object _sync = new object();
        private DateTime _periodStart = DateTime.MinValue;
        private long _periodAdded;
        private long _periodMissing;

        public long Added { get; private set; }

        public long Missing { get; private set; }

        /// <summary>Frames added in the last whole second.</summary>
        public long LastAdded { get; private set; }

        public long LastMissing { get; private set; }

        public double Fps => LastAdded;

        /// <param name="overflow">The queue was full and dropped its oldest frame.</param>
        public void Enqueue(bool overflow, DateTime created)
        {
            lock (_sync)
            {
                if (created - _periodStart >= TimeSpan.FromSeconds(1) || created < _periodStart)
                {
                    LastAdded = _periodAdded;
                    LastMissing = _periodMissing;
                    _periodAdded = _periodMissing = 0;
                    _periodStart = created;
                }
                Added++;
                _periodAdded++;
                if (overflow)
                {
                    Missing++;
                    _periodMissing++;
                }
            }
        }
    }

    public sealed class ProcessUnitPerformanceData
    {
        public long TotalFrameCount { get; set; }

        public long LastTotalFrameCount { get; set; }

        public long MissingFrameCount { get; set; }

        public long LastMissingFrameCount { get; set; }

        public double Fps { get; set; }

        public override string ToString() =>
            $"frames {TotalFrameCount} (missed {MissingFrameCount}), last second {LastTotalFrameCount} (missed {LastMissingFrameCount})";
    }
}

namespace Recar2.Core
{
    using Dalledor.AppServices;
    using Dalledor.Storage;

    /// <summary>When a channel reconnects its video source: on lost frames after a timeout, and cyclically.</summary>
    public sealed class ReconnectionFeatureParameters
    {
        public ReconnectionFeatureParameters(bool cyclicReconnection, TimeSpan cyclicReconnectionTimeout, bool reconnection,
            TimeSpan updateMatrixTimeout, TimeSpan reconnectionTimeout)
        {
            CyclicReconnection = cyclicReconnection;
            CyclicReconnectionTimeout = cyclicReconnectionTimeout;
            Reconnection = reconnection;
            UpdateMatrixTimeout = updateMatrixTimeout;
            ReconnectionTimeout = reconnectionTimeout;
        }

        public bool CyclicReconnection { get; }

        public TimeSpan CyclicReconnectionTimeout { get; }

        public bool Reconnection { get; }

        /// <summary>How long without a frame counts as a lost signal.</summary>
        public TimeSpan UpdateMatrixTimeout { get; }

        /// <summary>The pause between reconnection attempts.</summary>
        public TimeSpan ReconnectionTimeout { get; }

        public static ReconnectionFeatureParameters Defaults { get; } =
            new ReconnectionFeatureParameters(false, TimeSpan.FromHours(1), true, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(5));

        public static IParametersSerializer<ReconnectionFeatureParameters> Serializer { get; } = new Algorithms.DelegateSerializer<ReconnectionFeatureParameters>(
            r => new ReconnectionFeatureParameters(
                r.TryReadParameter("CyclicReconnection", Defaults.CyclicReconnection),
                r.TryReadParameter("CyclicReconnectionTimeout", Defaults.CyclicReconnectionTimeout),
                r.TryReadParameter("Reconnection", Defaults.Reconnection),
                r.TryReadParameter("UpdateMatrixTimeout", Defaults.UpdateMatrixTimeout),
                r.TryReadParameter("ReconnectionTimeout", Defaults.ReconnectionTimeout)),
            (p, w) =>
            {
                w.WriteParameter("CyclicReconnection", p.CyclicReconnection);
                w.WriteParameter("CyclicReconnectionTimeout", p.CyclicReconnectionTimeout);
                w.WriteParameter("Reconnection", p.Reconnection);
                w.WriteParameter("UpdateMatrixTimeout", p.UpdateMatrixTimeout);
                w.WriteParameter("ReconnectionTimeout", p.ReconnectionTimeout);
            });
    }

    internal sealed class ReconnectiontFeatureConfiguration : SerializableConfiguration<ReconnectionFeatureParameters>
    {
        public ReconnectiontFeatureConfiguration()
            : base(new ConfigurationName("Features", "Reconnection"), ReconnectionFeatureParameters.Serializer, ReconnectionFeatureParameters.Defaults)
        {
        }
    }
}
