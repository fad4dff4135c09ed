/*
 * Binds one video source to a stream converter that writes each frame into a shared gray matrix
 * and a shared color matrix. On every converted frame it counts FPS, pushes the frame through an
 * FPS limiter to the process unit, runs feature hooks, refreshes buffers read by linked channels
 * and raises MatrixUpdated. Process-unit events are re-raised: recognitions carry snapshots from
 * linked channels and can be stamped with preset text. Start opens the source before starting
 * processing, and Stop reverses that order. Configuration save and load persist names, flags,
 * group, directions, source settings, FPS limit, preprocessing, process-unit settings, features
 * and links, and Deinit releases all of it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Diagnostics.Logs;
using Dalledor.Imaging;
using ColorMatrix = Dalledor.Imaging.ColorMatrix;
using Dalledor.Imaging.GdiPlus;
using Dalledor.IPL;
using Dalledor.IPL.Primitives;
using Dalledor.Localization;
using Dalledor.Setup;
using Dalledor.Storage;
using Dalledor.Video;
using Recar2.Algorithms;
using Recar2.Core.FramePresets;

namespace Recar2.Core
{
    internal sealed partial class VideoChannel : IVideoChannel
    {
        #region Localization
        /// <summary>
        /// Prefix for this class's string keys; LocalizedDefaultChannelName appends
        /// "DefaultChannelName" to it to form the lookup key.
        /// </summary>
        private static LocalizationScope LocalizationScope { get; } =
            new LocalizationScope(typeof(VideoChannel).FullName);

        /// <summary>
        /// Runs once before any member of the class is used, so localized strings from this
        /// assembly are loaded before the constructor asks for the default channel name.
        /// </summary>
        static VideoChannel()
        {
            Locales.LoadFromAssembly(typeof(VideoChannel).Assembly);
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised from OnMatrixUpdated for every converted frame, after the linked-channel buffers
        /// are refreshed, carrying the matrix that matches the current color mode.
        /// </summary>
        public event EventHandler<ChannelMatrixUpdatedEventArgs> MatrixUpdated;
        public event EventHandler<MotionDetectedEventArgs> MotionDetected;
        public event EventHandler<RecognizedEventArgs> NumberRecognized;
        /// <summary>
        /// SignalLost and SignalReceived are raised only through the callbacks that CreateContext
        /// hands to the channel context, with this channel as sender.
        /// </summary>
        public event EventHandler<SignalLostEventArgs> SignalLost;
        public event EventHandler SignalReceived;
        public event EventHandler VideoSourceChanged;

        private void OnVideoSourceChanged()
        {
            VideoSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Started;

        private void OnStarted()
        {
            Started?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Stopped;

        private void OnStopped()
        {
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ChannelNameChanged;

        private void OnChannelNameChanged()
        {
            ChannelNameChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler GroupChanged;

        private void OnGroupChanged()
        {
            GroupChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Public members
        public int Id { get; }

        public ILog Log { get; }

        /// <summary>
        /// The change event fires only when the name actually differs; LoadConfiguration also
        /// assigns through this setter, so a loaded name raises it too.
        /// </summary>
        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                if (_channelName != value)
                {
                    _channelName = value;
                    OnChannelNameChanged();
                }
            }
        }

        /// <summary>
        /// Id is zero-based and the display number adds one, so a channel named "Gate" with Id 0
        /// gives "Gate(1)".
        /// </summary>
        public string FullName => string.Format("{0}({1})", ChannelName, Id + 1);

        /// <summary>
        /// Formats the localized template with Id + 1; with the fallback template passed here, Id 2
        /// becomes "Camera 3". The constructor uses it as the initial name, and loading uses it
        /// when no name is stored.
        /// </summary>
        internal string LocalizedDefaultChannelName =>
            string.Format(Locale.Current.Culture, Locale.Current.GetString(LocalizationScope + "DefaultChannelName", "Camera {0}"), Id + 1);

        public VideoChannelMode Mode => Kernel.VideoChannelsMode;

        /// <summary>
        /// A non-null group must belong to the same kernel and must not be removed, and these
        /// checks run before the equality test. Assigning null clears the group without any check.
        /// </summary>
        public VideoChannelGroup Group
        {
            get { return _group; }
            set
            {
                if (value != null)
                {
                    Verify.Argument.IsTrue(value.Kernel == Kernel, "value", "Группа должна принадлежать тому же ядру, что и видеоканал.");
                    Verify.Argument.IsFalse(value.IsRemoved, "value", "Указанная группа была удалена.");
                }
                if (_group != value)
                {
                    _group = value;
                    OnGroupChanged();
                }
            }
        }

        /// <summary>
        /// Only SetVideoSource and Deinit assign this through the private setter. The change event
        /// is raised only when the reference differs.
        /// </summary>
        public IVideoSource VideoSource
        {
            get { return _videoSource; }
            private set
            {
                if (_videoSource != value)
                {
                    _videoSource = value;
                    OnVideoSourceChanged();
                }
            }
        }

        public ChannelIntend Intended { get; }

        /// <summary>
        /// Both matrices are attached to the converter output; this only picks which one callers
        /// see, following IsColorImageEnabled.
        /// </summary>
        public IImageMatrix ViewMatrix => IsColorImageEnabled ? _colorMatrix : (IImageMatrix)_grayMatrix;

        public bool IsDisposed => Kernel.IsDisposed;

        public ProcessUnitConfiguration ProcessUnitConfiguration { get; }

        /// <summary>
        /// Each assignment detaches the current unit first: its events are unsubscribed, it is
        /// deinitialized and the limiter is dropped. A new unit is then built from the factory and
        /// attached, which initializes it and creates a fresh limiter.
        /// </summary>
        public ProcessUnitFactory ProcessUnitFactory
        {
            get { return _processUnitFactory; }
            set
            {
                _processUnitFactory = value;
                if (ProcessUnit != null)
                    DetachFromRecognitionUnit(ProcessUnit);
                if (_processUnitFactory != null)
                {
                    ProcessUnit = _processUnitFactory.Create();
                    AttachToRecognitionUnit(ProcessUnit);
                }
            }
        }

        public ProcessUnit ProcessUnit { get; private set; }

        /// <summary>
        /// Width and height come from ViewMatrix, so they switch between the color and gray matrix
        /// when the color mode changes.
        /// </summary>
        internal int LastMatrixWidth => ViewMatrix.Width;

        internal int LastMatrixHeight => ViewMatrix.Height;

        public double? MaxProcessingFpsLimit { get; }

        /// <summary>
        /// When a maximum exists, the value must be non-null and no greater than it; with a maximum
        /// of 10, both 12 and null are rejected. A change goes straight to the live limiter, or is
        /// picked up by the next limiter that AttachToRecognitionUnit creates.
        /// </summary>
        public double? ProcessingFpsLimit
        {
            get { return _processingFpsLimit; }
            set
            {
                if (MaxProcessingFpsLimit.HasValue)
                {
                    Verify.Argument.IsInRange(
                        value.HasValue && value.Value <= MaxProcessingFpsLimit.Value, "value",
                        "Ограничение FPS должно быть меньше либо равно MaxProcessingFpsLimit.");
                }
                if (_processingFpsLimit != value)
                {
                    _processingFpsLimit = value;
                    if (_fpsLimiter != null)
                        _fpsLimiter.Limit = value;
                }
            }
        }

        public FpsCounter FpsCounter { get; }

        /// <summary>
        /// Holds the contrast and distortion-correction providers in the order
        /// CreateVideoFrameProcessor builds them.
        /// </summary>
        public IReadOnlyList<IVideoProcessAlgProvider> VideoProcessAlgorithms => _videoFrameProcessor.Algorithms;

        /// <summary>
        /// A null value is rejected and the same info is ignored. Otherwise
        /// SetVideoSource(VideoSourceInfo) creates a new source from the provider and swaps it in.
        /// </summary>
        public VideoSourceInfo VideoSourceInfo
        {
            get { return _videoSourceInfo; }
            set
            {
                Verify.Argument.IsNotNull(value, "value");
                if (_videoSourceInfo != value)
                    SetVideoSource(value);
            }
        }

        public IImageProvider ProcessedImageProvider => _videoPreProcess.Output;

        public bool IsWorking { get; private set; }

        /// <summary>
        /// True only while a unit exists, has been started and is not suspended.
        /// </summary>
        public bool IsProcessing => ProcessUnit != null && ProcessUnit.IsStarted && !ProcessUnit.IsSuspended;

        /// <summary>
        /// A VideoView channel always reports surveillance-only and ignores the setter. For other
        /// channels the value is stored and applied as suspension only when a process unit exists;
        /// with no unit the assignment is dropped.
        /// </summary>
        public bool SurveillanceOnly
        {
            get { return _surveillanceOnly || Intended == ChannelIntend.VideoView; }
            set
            {
                if (Intended == ChannelIntend.VideoView)
                    return;

                if (ProcessUnit != null)
                {
                    _surveillanceOnly = value;
                    ProcessUnit.IsSuspended = value;
                    Log.Debug(value
                        ? string.Format("{0}: processing is deactivated.", ChannelName)
                        : string.Format("{0}: processing is activated.", ChannelName));
                }
            }
        }

        public VideoChannelFeatures Features { get; }

        public VehicleDirections VehicleDirections { get; }

        public VehicleDirectionName VehicleDirectionName { get; }
        #endregion

        #region Methods
        /// <summary>
        /// A real change retargets the converter's preferred matrix type, Color24 or Gray8.
        /// </summary>
        public bool IsColorImageEnabled
        {
            get { return _isColorImageEnabled; }
            set
            {
                if (_isColorImageEnabled != value)
                {
                    _isColorImageEnabled = value;
                    UpdatePreferredMatrixType();
                }
            }
        }

        public bool StampPresetEnabled { get; private set; }
        #endregion

        #region Internal
        internal Kernel Kernel { get; }

        /// <summary>
        /// Both matrices are created before the converter so it can attach them. The frame
        /// processor is set on the converter before OnMatrixUpdated is subscribed. Direction
        /// objects exist only for VideoProcess channels and stay null otherwise, which save and
        /// load check. The context is built last because it captures both matrices, and the
        /// timestamp and reconnection features share it.
        /// </summary>
        internal VideoChannel(Kernel kernel, int id, ChannelIntend intended, double? maxProcessingFpsLimit = null)
        {
            Verify.Argument.IsNotNull(kernel, "kernel");
            Kernel = kernel;

            Id = id;
            Intended = intended;
            Log = Utils.GetLogForChannel(id);
            _channelName = LocalizedDefaultChannelName;
            _colorMatrix = new ColorMatrix();
            _grayMatrix = new Matrix();
            FpsCounter = new FpsCounter();
            ProcessUnitConfiguration = new ProcessUnitConfiguration(kernel.VideoChannelsMode);
            MaxProcessingFpsLimit = maxProcessingFpsLimit;
            // The working limit starts equal to the maximum, so it is null when no maximum was
            // given.
            _processingFpsLimit = maxProcessingFpsLimit;
            _videoPreProcess = CreateVideoStreamConverter(_grayMatrix, _colorMatrix);
            _videoFrameProcessor = CreateVideoFrameProcessor();
            _videoPreProcess.Processor = _videoFrameProcessor;
            _videoPreProcess.Output.MatrixUpdated += OnMatrixUpdated;
            Features = new VideoChannelFeatures();
            if (intended == ChannelIntend.VideoProcess)
            {
                VehicleDirections = new VehicleDirections();
                VehicleDirectionName = new VehicleDirectionName();
            }

            _videoChannelContext = CreateContext();
            Features.Add(new AddTimestampFeature(_videoChannelContext));
            Features.Add(new ReconnectionFeature(_videoChannelContext));
        }

        /// <summary>
        /// Teardown runs in this order: FPS counter, process unit, features, then context. Next the
        /// source is stopped, closed and disposed, each call guarded so one non-critical failure is
        /// logged and the next step still runs. Finally the converter is disconnected from the
        /// source and from both matrices.
        /// </summary>
        internal void Deinit()
        {
            FpsCounter.Dispose();
            if (ProcessUnit != null)
            {
                DetachFromRecognitionUnit(ProcessUnit);
                ProcessUnit = null;
            }
            Features.Dispose();
            _videoChannelContext.Dispose();
            // Source cleanup happens only when source info was set; the source reference and the
            // info are then both cleared.
            if (_videoSourceInfo != null)
            {
                if (VideoSource != null)
                {
                    try { VideoSource.Stop(); }
                    catch (Exception e) when (!e.IsCritical())
                    { Log.Error(string.Format("{0}.Stop() failed.", VideoSource.GetType().Name), e); }
                    try { VideoSource.Close(); }
                    catch (Exception e) when (!e.IsCritical())
                    { Log.Error(string.Format("{0}.Close() failed.", VideoSource.GetType().Name), e); }
                    var vsDispose = VideoSource as IDisposable;
                    if (vsDispose != null)
                    {
                        try { vsDispose.Dispose(); }
                        catch (Exception e) when (!e.IsCritical())
                        { Log.Error(string.Format("{0}.Dispose() failed.", vsDispose.GetType().Name), e); }
                    }
                    VideoSource = null;
                }
                _videoSourceInfo = null;
            }
            // Clearing the input and unsubscribing stops frames from reaching OnMatrixUpdated
            // after teardown.
            _videoPreProcess.Input = null;
            _videoPreProcess.Output.MatrixUpdated -= OnMatrixUpdated;
            _videoPreProcess.Output.DetachMatrix(_colorMatrix);
            _videoPreProcess.Output.DetachMatrix(_grayMatrix);
        }

        public override string ToString()
        {
            return ChannelName;
        }
        #endregion

        #region Реконструкция
        /// <summary>
        /// Keeps only stored links whose Id still matches a channel in the kernel, so removed
        /// channels drop out without editing _linkedChannels.
        /// </summary>
        public LinkedVideoChannel[] LinkedChannels
        {
            get
            {
                var channels = Kernel.VideoChannels;
                return _linkedChannels.Where(channel => channels.Any(c => c.Id == channel.Id)).ToArray();
            }
        }

        /// <summary>
        /// The target channel must exist and must not already be linked. The target then allocates
        /// its shared snapshot buffers and counts this link. The target fills those buffers on each
        /// of its frames, and this channel reads them when it recognizes a number.
        /// </summary>
        public void LinkVideoChannel(int channelId)
        {
            Verify.Argument.IsTrue(
                Kernel.VideoChannels.Any(c => c.Id == channelId),
                $"VideoChannel #{channelId} non exists.");
            Verify.Argument.IsFalse(
                _linkedChannels.Any(c => c.Id == channelId),
                $"VideoChannel #{channelId} already linked.");

            _linkedChannels.Add(new LinkedVideoChannel(channelId));

            var channel = Kernel.VideoChannels.First(c => c.Id == channelId);
            channel.AddLinkedMatrix();
        }

        /// <summary>
        /// The id must currently be linked. All entries with that id are removed, and the target
        /// decrements its link count, freeing its buffers when the count reaches zero.
        /// </summary>
        public void UnlinkVideoChannel(int channelId)
        {
            Verify.Argument.IsTrue(
                _linkedChannels.Any(c => c.Id == channelId),
                $"VideoChannel #{channelId} not linked.");

            _linkedChannels.RemoveAll(c => c.Id == channelId);

            var channel = Kernel.VideoChannels.First(c => c.Id == channelId);
            channel.RemoveLinkedMatrix();
        }

        /// <summary>
        /// Throws a state error unless both buffers exist, meaning at least one channel links here.
        /// It clones under the same lock ProcessLinkedMatrixes uses, so the caller gets a whole
        /// snapshot that the next frame cannot overwrite. The clone follows this channel's own
        /// color mode.
        /// </summary>
        public IImageMatrix GetLinkedMatrix()
        {
            Verify.State.IsFalse(_linkedGrayMatrix == null || _linkedColorMatrix == null);

            IImageMatrix result;
            lock (_syncLinkedMatrixes)
            {
                result = IsColorImageEnabled ? _linkedColorMatrix.Clone() : _linkedGrayMatrix.Clone();
            }
            return result;
        }

        /// <summary>
        /// The count rises on every link, but the buffers are allocated only once and shared by all
        /// linking channels.
        /// </summary>
        private void AddLinkedMatrix()
        {
            _linkedMatrixCount++;

            if (_linkedGrayMatrix == null)
            {
                _linkedGrayMatrix = new Matrix();
            }

            if (_linkedColorMatrix == null)
            {
                _linkedColorMatrix = new ColorMatrix();
            }
        }

        /// <summary>
        /// The buffers are freed when the count reaches zero. With two links, the first unlink
        /// leaves the count at 1 and keeps the buffers; the second brings it to 0 and nulls them,
        /// so ProcessLinkedMatrixes stops copying.
        /// </summary>
        private void RemoveLinkedMatrix()
        {
            Verify.State.IsTrue(_linkedMatrixCount >= 0, "Linked matrices not found.");
            _linkedMatrixCount--;

            if (_linkedMatrixCount == 0)
            {
                _linkedGrayMatrix = null;
                _linkedColorMatrix = null;
            }
        }

        /// <summary>
        /// Called on every frame and returns at once when no channel links here. It copies both
        /// matrices whatever the color mode, so GetLinkedMatrix can serve either type.
        /// </summary>
        private void ProcessLinkedMatrixes()
        {
            if (_linkedGrayMatrix == null || _linkedColorMatrix == null)
                return;

            lock (_syncLinkedMatrixes)
            {
                _grayMatrix.CopyTo(_linkedGrayMatrix);
                _colorMatrix.CopyTo(_linkedColorMatrix);
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// The converter writes each frame into this matrix and the gray one below. The same
        /// objects are shared with the channel context and referenced by FrameMetadata.
        /// </summary>
        private readonly ColorMatrix _colorMatrix;
        private readonly Matrix _grayMatrix;
        private readonly VideoStreamConverter3 _videoPreProcess;
        private readonly CompositeVideoFrameProcessor _videoFrameProcessor;
        private string _channelName;
        private VideoChannelGroup _group;
        private VideoSourceInfo _videoSourceInfo;
        private IVideoSource _videoSource;
        /// <summary>
        /// Exists only while a process unit is attached; SendFrameToProcessUnit skips frames while
        /// it is null.
        /// </summary>
        private FpsLimiter _fpsLimiter;
        private double? _processingFpsLimit;
        private readonly IVideoChannelContext _videoChannelContext;
        private bool _isColorImageEnabled;
        /// <summary>
        /// Ids of the other channels whose snapshots this channel collects on recognition.
        /// </summary>
        private readonly List<LinkedVideoChannel> _linkedChannels = new List<LinkedVideoChannel>();
        private Matrix _linkedGrayMatrix;
        private ColorMatrix _linkedColorMatrix;
        private readonly object _syncLinkedMatrixes = new object();
        /// <summary>
        /// Number of other channels linking to this one; the snapshot buffers live only while it is
        /// above zero.
        /// </summary>
        private int _linkedMatrixCount = 0;
        private bool _surveillanceOnly;
        private ProcessUnitFactory _processUnitFactory;

        /// <summary>
        /// The context receives both matrices plus callbacks that raise SignalLost and
        /// SignalReceived with this channel as sender; registered features work through it.
        /// </summary>
        private IVideoChannelContext CreateContext()
        {
            return new VideoChannelContext(this, _grayMatrix, _colorMatrix,
                e => SignalLost?.Invoke(this, e),
                () => SignalReceived?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Color24 is the initial preferred type. It is re-derived from IsColorImageEnabled only
        /// when the color mode changes or a process unit is attached.
        /// </summary>
        private static VideoStreamConverter3 CreateVideoStreamConverter(Matrix grayMatrix, ColorMatrix colorMatrix)
        {
            var videoPreProcess = new VideoStreamConverter3
            {
                PreferredMatrixType = MatrixType.Color24,
            };
            videoPreProcess.Output.AttachMatrix(colorMatrix);
            videoPreProcess.Output.AttachMatrix(grayMatrix);
            return videoPreProcess;
        }

        /// <summary>
        /// AlgorithmName identifies each provider's section when VideoProcessAlgorithms is saved
        /// and loaded.
        /// </summary>
        private static CompositeVideoFrameProcessor CreateVideoFrameProcessor()
        {
            return
                new CompositeVideoFrameProcessor(new IVideoProcessAlgProvider[]
                {
                    new LinearContrastAlgProvider(),
                    new CorrectDistortionAlgProvider(),
                });
        }

        /// <summary>
        /// Events are subscribed before Initialize. An initialization failure is only logged, so
        /// the unit stays attached with a limiter; StartProcessing later sees IsInitialized false
        /// and only warns.
        /// </summary>
        private void AttachToRecognitionUnit(ProcessUnit processUnit)
        {
            processUnit.MotionDetected += OnMotionDetected;
            processUnit.NumberRecognized += OnNumberRecognized;
            try
            {
                processUnit.Initialize();
            }
            catch (Exception e) when (!e.IsCritical())
            {
                Log.Error(string.Format("{0}.Initialize() failed.", ProcessUnit), e);
            }
            _fpsLimiter = new FpsLimiter(processUnit) { Limit = ProcessingFpsLimit };
            UpdatePreferredMatrixType();
        }

        /// <summary>
        /// Deinit is called only on an initialized unit. Dropping the limiter stops frames from
        /// being pushed until another unit is attached.
        /// </summary>
        private void DetachFromRecognitionUnit(ProcessUnit processUnit)
        {
            processUnit.MotionDetected -= OnMotionDetected;
            processUnit.NumberRecognized -= OnNumberRecognized;
            if (processUnit.IsInitialized)
            {
                try { processUnit.Deinit(); }
                catch (Exception e) when (!e.IsCritical())
                {
                    Log.Error(string.Format("{0}.Deinit() failed.", processUnit.GetType().Name), e);
                }
            }
            _fpsLimiter = null;
        }

        private void DisableBufferOnStart()
        {
            // Кольцевой буфер в видеопотоке надо переинициализировать. Отключение его вынужденная мера.
            // В VideoStreamConverter буфер сам переинициализируется только при смене видеопотока.
            if (_videoPreProcess.Input != VideoSource)
            {
                // Assigning null first means the following assignment always arrives as a new
                // input for the converter.
                _videoPreProcess.Input = null;
                _videoPreProcess.Input = VideoSource;
            }
        }

        private void AttachToVideoSource(IVideoSource videoSource)
        {
            _videoPreProcess.Input = videoSource;
        }

        /// <summary>
        /// Closes and then disposes the old source, logging failures so later steps still run, and
        /// finally disconnects the converter. The source is not stopped first here.
        /// </summary>
        private void DetachFromVideoSource(IVideoSource videoSource)
        {
            try { videoSource.Close(); }
            catch (Exception e)
            { Log.Error(string.Format("{0}.Close() failed.", videoSource.GetType().Name), e); }

            var vsDispose = videoSource as IDisposable;
            if (vsDispose != null)
            {
                try { vsDispose.Dispose(); }
                catch (Exception e) when (!e.IsCritical())
                { Log.Error(string.Format("{0}.Dispose() failed.", videoSource.GetType().Name), e); }
            }

            _videoPreProcess.Input = null;
        }

        private void UpdatePreferredMatrixType()
        {
            _videoPreProcess.PreferredMatrixType =
                IsColorImageEnabled ? MatrixType.Color24 : MatrixType.Gray8;
        }

        /// <summary>
        /// Does nothing when both the info and the source are unchanged. If the process unit was
        /// running on the old source, video is started on the new one. The unit itself is never
        /// stopped or restarted here. With no previous source, the flag stays false and the new
        /// source is only attached.
        /// </summary>
        internal void SetVideoSource(VideoSourceInfo videoSourceInfo, IVideoSource videoSource)
        {
            if (_videoSourceInfo == videoSourceInfo && VideoSource == videoSource)
                return;

            var start = false;
            if (VideoSource != null)
            {
                if (ProcessUnit != null)
                    start = ProcessUnit.IsStarted;
                DetachFromVideoSource(VideoSource);
            }
            _videoSourceInfo = videoSourceInfo;
            VideoSource = videoSource;
            if (VideoSource != null)
            {
                AttachToVideoSource(VideoSource);
                if (start)
                    StartVideo();
            }
        }

        /// <summary>
        /// Opens the source only when it is Closed, and an open failure is logged and ends the
        /// call. It starts capture only when the source reports Opened, so an already started
        /// source is left alone. Errors are logged rather than thrown, so Start continues past
        /// them.
        /// </summary>
        private void StartVideo()
        {
            if (VideoSource == null)
                return;

            if (VideoSource.State == VideoSourceState.Closed)
            {
                try
                {
                    VideoSource.Open();
                }
                catch (Exception e) when (!e.IsCritical())
                {
                    Log.Error(string.Format("Unable to open video source '{0}' on channel '{1}'.", VideoSource.GetType().Name, FullName), e);
                    return;
                }
            }

            if (VideoSource.State == VideoSourceState.Opened)
            {
                try
                {
                    VideoSource.Start();
                    Log.Debug(string.Format("{0}: video capturing started.", ChannelName));
                }
                catch (Exception e) when (!e.IsCritical())
                {
                    Log.Error(string.Format("Unable to start video source '{0}' on channel '{1}'.", VideoSource.GetType().Name, FullName), e);
                }
            }
        }

        /// <summary>
        /// Stops the source only when it is Started, then reads its state again and closes it if it
        /// is Started or Opened. Each step is guarded separately, so a failed stop still leaves the
        /// close attempt.
        /// </summary>
        private void StopVideo()
        {
            if (VideoSource == null)
                return;

            try
            {
                if (VideoSource.State == VideoSourceState.Started)
                    VideoSource.Stop();
            }
            catch (Exception e) when (!e.IsCritical())
            {
                Log.Error(string.Format("{0}.Stop() failed.", VideoSource.GetType().Name), e);
            }

            try
            {
                if (VideoSource.State == VideoSourceState.Started || VideoSource.State == VideoSourceState.Opened)
                {
                    VideoSource.Close();
                    Log.Debug(string.Format("{0}: video capturing stopped.", ChannelName));
                }
            }
            catch (Exception e) when (!e.IsCritical())
            {
                Log.Error(string.Format("{0}.Close() failed.", VideoSource.GetType().Name), e);
            }
        }

        /// <summary>
        /// Needs an attached, initialized unit. Suspension is set from SurveillanceOnly before
        /// Start, so surveillance-only channels start in the suspended state, and the second log
        /// line reports that.
        /// </summary>
        internal void StartProcessing()
        {
            if (ProcessUnit != null && ProcessUnit.IsInitialized)
            {
                ProcessUnit.IsSuspended = SurveillanceOnly;
                ProcessUnit.Start();
                Log.Debug(string.Format("{0}: processing started.", ChannelName));
                Log.Debug(IsProcessing
                    ? string.Format("{0}: processing is activated.", ChannelName)
                    : string.Format("{0}: processing is deactivated.", ChannelName));
            }
            else
            {
                Log.Warn(string.Format("ProcessUnit is not ready on video channel '{0}', unable to start.", FullName));
            }
        }

        /// <summary>
        /// Does nothing when there is no unit or it is not started; a stop failure is logged, not
        /// thrown.
        /// </summary>
        internal void StopProcessing()
        {
            if (ProcessUnit == null || !ProcessUnit.IsStarted)
                return;

            try
            {
                ProcessUnit.Stop();
                Log.Debug(string.Format("{0}: processing stopped.", ChannelName));
            }
            catch (Exception e) when (!e.IsCritical())
            {
                Log.Error(string.Format("{0}.Stop() failed.", ProcessUnit.GetType().Name), e);
            }
        }

        /// <summary>
        /// Suspends the unit whatever SurveillanceOnly says. The message is logged even when no
        /// unit exists.
        /// </summary>
        internal void SuspendProcessing()
        {
            if (ProcessUnit != null)
                ProcessUnit.IsSuspended = true;

            Log.Debug(string.Format("{0}: processing suspended.", ChannelName));
        }

        /// <summary>
        /// Leaves the unit suspended while SurveillanceOnly is set, so resuming cannot override
        /// that mode.
        /// </summary>
        internal void ResumeProcessing()
        {
            if (ProcessUnit != null && !SurveillanceOnly)
                ProcessUnit.IsSuspended = false;

            Log.Debug(string.Format("{0}: processing resumed.", ChannelName));
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// The preset is present only when the converter raised PresetMatrixUpdatedEventArgs,
        /// otherwise it is null. The metadata refers to the channel's live matrix for the current
        /// mode. With no process unit the limiter is null and the frame is not sent.
        /// </summary>
        private void SendFrameToProcessUnit(MatrixUpdatedEventArgs args)
        {
            var presetMatrixUpdatedEventArgs = args as PresetMatrixUpdatedEventArgs;
            var preset = presetMatrixUpdatedEventArgs?.Preset;

            var metadata = new FrameMetadata(preset, IsColorImageEnabled ? (IImageMatrix)_colorMatrix : _grayMatrix);
            _fpsLimiter?.TryPushFrame(args.TimeStamp, metadata);
        }
        #endregion

        /// <summary>
        /// Per-frame order: count, hand to the unit, feature pre-hook, refresh the linked buffers,
        /// raise MatrixUpdated, feature post-hook. Linked snapshots are therefore current before
        /// subscribers hear of the frame, and post-processing features run after them.
        /// </summary>
        private void OnMatrixUpdated(object sender, MatrixUpdatedEventArgs args)
        {
            FpsCounter.Increment();
            SendFrameToProcessUnit(args);
            Features.PreProcessVideoFrame(args);

            ProcessLinkedMatrixes();
            IImageMatrix processingMatrix = IsColorImageEnabled ? _colorMatrix : (IImageMatrix)_grayMatrix;
            InvokeMatrixUpdated(processingMatrix, args);

            Features.PostProcessVideoFrame(args);
        }

        /// <summary>
        /// Wraps the frame timestamp, this channel, the optional preset and the chosen matrix into
        /// the channel-level event arguments.
        /// </summary>
        private void InvokeMatrixUpdated(IImageMatrix matrix, MatrixUpdatedEventArgs args)
        {
            var presetMatrixUpdatedEventArgs = args as PresetMatrixUpdatedEventArgs;
            var preset = presetMatrixUpdatedEventArgs?.Preset;

            MatrixUpdated?.Invoke(this, new ChannelMatrixUpdatedEventArgs(args.TimeStamp, this, preset, matrix));
        }

        private void OnMotionDetected(object sender, MotionDetectedEventArgs args)
        {
            MotionDetected?.Invoke(this, args);
        }

        /// <summary>
        /// Collects a snapshot from every kernel channel this one links to, tagged with the
        /// decision time. It stamps the preset if enabled, then raises NumberRecognized. Last, it
        /// passes the decision to the source if the source implements IVSDecisionReceiver.
        /// GetLinkedMatrix throws when a target has no buffers.
        /// </summary>
        private void OnNumberRecognized(object sender, Recar2.ProcessUnit.DecisionEventArgs args)
        {
            Log.Info(string.Format("{0}: decision: {1}, {2:HH:mm:ss.ff}.", this, args.Decision, args.Decision.TimeStamp));

            var linkedVideoChannels = new List<LinkedMatrix>();
            foreach (var channel in Kernel.VideoChannels)
            {
                var isLinked = LinkedChannels.Any(lc => lc.Id == channel.Id);
                if (isLinked)
                {
                    var matrix = channel.GetLinkedMatrix();
                    linkedVideoChannels.Add(new LinkedMatrix(channel, matrix, args.Decision.TimeStamp));
                }
            }

            if (StampPresetEnabled)
            {
                StampPreset(args.Decision);
            }

            NumberRecognized?.Invoke(this, new RecognizedEventArgs(this, args.Decision, linkedVideoChannels.ToArray()));
            (VideoSource as IVSDecisionReceiver)?.ProcessDecison(args.Decision);
        }

        /// <summary>
        /// Acts only when the best frame carries FrameMetadata with both a preset and a display
        /// matrix, and a bitmap can be created from that matrix. The stamped bitmap is converted
        /// back into metadata.DisplayMatrix, so the text lands in that matrix itself.
        /// </summary>
        private static void StampPreset(Decision decision)
        {
            if (decision.BestFrame != null)
            {
                var metadata = decision.BestFrame.Metadata as FrameMetadata;
                if (metadata?.Preset != null && metadata.DisplayMatrix != null)
                {
                    using (var bitmap = metadata.DisplayMatrix.TryCreateBitmap())
                    {
                        if (bitmap != null)
                        {
                            using (Bitmap stampedBitmap = AddTextOnImage(bitmap, metadata.Preset.ToString()))
                            {
                                using (var bmpData = stampedBitmap.Lock(ImageLockMode.ReadOnly))
                                {
                                    ColorSpaceConverter.Convert(bmpData, metadata.DisplayMatrix);
                                }
                            }
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Copies the source into a new bitmap of the same size and wraps the text into lines that
        /// fit the width minus a 4-pixel margin. Each line is drawn as white text on a black band,
        /// and the bands stack upward from the bottom edge. The caller owns and must dispose the
        /// returned bitmap.
        /// </summary>
        public static Bitmap AddTextOnImage(Bitmap sourceBitmap, string text)
        {
            var img = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);
            using (Graphics g = Graphics.FromImage(img))
            {
                var font = new Font("Segoe UI", 16, FontStyle.Regular);
                var fontColor = Color.White;
                var bgColor = Color.Black;

                //Отрисуем исходное изображение
                g.DrawImage(sourceBitmap, new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height));

                //Сколько строк нужно для вывода текста
                var lines = new List<string>();

                // The height measured for the whole text becomes the row height for every wrapped
                // line, with 2 pixels added per band.
                SizeF textSize = g.MeasureString(text, font);
                if (textSize.Width > sourceBitmap.Width - 4)
                {
                    // Words are accumulated with a trailing space. Before the next word is added,
                    // the line plus that word is measured, and the line is flushed if that would
                    // exceed the width; the last word always flushes. A single word wider than the
                    // width still gets its own line.
                    string[] tokens = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string testline = string.Empty;
                    for (int j = 0; j <= tokens.Length - 1; j++)
                    {
                        testline = testline + (tokens[j]) + " ";
                        if (j != tokens.Length - 1)
                        {
                            if (g.MeasureString(testline + tokens[j + 1], font).Width > sourceBitmap.Width - 4)
                            {
                                lines.Add(testline);
                                testline = string.Empty;
                            }
                        }
                        else
                        {
                            lines.Add(testline);
                        }
                    }
                }
                else
                {
                    lines.Add(text);
                }

                // The first line starts highest: with two lines of height h, bands start at Height
                // - 2(h+2) and then Height - (h+2).
                int rowFromBottom = lines.Count;
                foreach (var line in lines)
                {
                    //Выводим нашу фоновую прямоугольную область
                    g.FillRectangle(new SolidBrush(bgColor), 0,
                        sourceBitmap.Height - (textSize.Height + 2) * rowFromBottom, sourceBitmap.Width,
                        textSize.Height + 2);
                    //Выводим поверх нашего фона текст и т.д.
                    g.DrawString(line, font, new SolidBrush(fontColor), 4,
                        sourceBitmap.Height - (textSize.Height + 2) * rowFromBottom);
                    rowFromBottom--;
                }
                return img;
            }
        }

        #region Configuration
        /// <summary>
        /// The scalar flags come first, then fixed child sections; LoadConfiguration reads the same
        /// names. Directions are saved only for VideoProcess channels. Source settings are written
        /// only when a live source exists and its provider offers a configuration. The FPS limit is
        /// written only when it is set, and process-unit settings only when a unit is attached.
        /// </summary>
        internal void SaveConfiguration(IObjectStorageWriter writer)
        {
            Verify.Argument.IsNotNull(writer, "writer");
            writer.WriteParameter("ChannelName", "Value", ChannelName);
            writer.WriteParameter("SurveillanceOnly", "Value", SurveillanceOnly);
            writer.WriteParameter("IsColorImageEnabled", "Value", IsColorImageEnabled);
            writer.WriteParameter("StampPresetEnabled", "Value", StampPresetEnabled);
            if (Group != null)
                writer.WriteParameter("Group", "Id", Group.Id);
            if (VehicleDirections != null)
            {
                var vehicleDirectionsWriter = writer.BeginChildObject("VehicleDirections");
                VehicleDirections.SaveConfiguration(vehicleDirectionsWriter);
                writer.EndChildObject(vehicleDirectionsWriter);
            }
            if (VehicleDirectionName !=null)
            {
                var vehicleDirectionNamesWriter = writer.BeginChildObject("VehicleDirectionNames");
                VehicleDirectionName.SaveConfiguration(vehicleDirectionNamesWriter);
                writer.EndChildObject(vehicleDirectionNamesWriter);
            }
            if (_videoSourceInfo != null)
            {
                IVideoSourceProvider videoSourceProvider = _videoSourceInfo.Provider;
                // The provider's type name is the key LoadVideoSourceConfiguration later passes to
                // the video manager.
                writer.WriteParameter("VideoSourceType", "Value", videoSourceProvider.GetType().Name);
                if (_videoSource != null)
                {
                    IVideoSourceConfiguration config = videoSourceProvider.TryGetConfiguration();
                    if (config != null)
                    {
                        var videoSourceWriter = writer.BeginChildObject("VideoSource");
                        config.SaveVideoSourceConfiguration(VideoSource, videoSourceWriter);
                        writer.EndChildObject(videoSourceWriter);
                    }
                }
            }
            else
            {
                // An empty type is written when no source is set. On load, DefaultVideoSource is
                // used whenever the manager's lookup returns null.
                writer.WriteParameter("VideoSourceType", "Value", string.Empty);
            }
            if (ProcessingFpsLimit.HasValue)
            {
                writer.WriteParameter("ProcessingFpsLimit", ProcessingFpsLimit);
            }
            if (VideoProcessAlgorithms != null)
            {
                var vpaWriter = writer.BeginChildObject("VideoPreprocessing");
                foreach (IVideoProcessAlgProvider alg in VideoProcessAlgorithms)
                {
                    IVideoProcessAlgConfiguration config = alg.Configuration;
                    if (config != null)
                    {
                        var configWriter = vpaWriter.BeginChildObject(alg.AlgorithmName);
                        config.Save(configWriter);
                        vpaWriter.EndChildObject(configWriter);
                    }
                }
                writer.EndChildObject(vpaWriter);
            }
            if (ProcessUnit != null)
            {
                var puWriter = writer.BeginChildObject("ProcessUnit");
                ProcessUnitConfiguration.Save(puWriter);
                writer.EndChildObject(puWriter);
            }
            Features.SaveConfiguration(writer);

            writer.WriteCollection("LinkedChannels", LinkedChannels);
        }

        /// <summary>
        /// Properties are assigned through their setters, so their change events and checks run. A
        /// missing surveillance flag keeps the current value, and a missing color or stamp flag
        /// becomes false. Absent direction sections reset to defaults. The video source is restored
        /// before the FPS limit, and linked channels are rebuilt last.
        /// </summary>
        internal void LoadConfiguration(IObjectStorageReader reader)
        {
            Verify.Argument.IsNotNull(reader, "reader");
            ChannelName = reader.TryReadParameter("ChannelName", "Value", LocalizedDefaultChannelName);
            SurveillanceOnly = reader.TryReadParameter("SurveillanceOnly", "Value", SurveillanceOnly);
            IsColorImageEnabled = reader.TryReadParameter("IsColorImageEnabled", "Value", false);
            StampPresetEnabled = reader.TryReadParameter("StampPresetEnabled", "Value", false);
            // Int32.MinValue marks "no group saved". The id is looked up among the kernel's
            // groups, and that result is assigned to Group.
            int groupId = reader.TryReadParameter("Group", "Id", Int32.MinValue);
            Group = groupId != Int32.MinValue ? Kernel.VideoChannelGroups.FindById(groupId) : null;
            if (VehicleDirections != null)
            {
                var vehicleDirectionsReader = reader.TryGetChildStorage("VehicleDirections");
                if (vehicleDirectionsReader != null)
                    VehicleDirections.LoadConfiguration(vehicleDirectionsReader);
                else
                    VehicleDirections.SetDefaults();
            }
            if (VehicleDirectionName != null)
            {
                var vehicleDirectionNamesReader = reader.TryGetChildStorage("VehicleDirectionNames");
                if (vehicleDirectionNamesReader != null)
                    VehicleDirectionName.LoadConfiguration(vehicleDirectionNamesReader);
                else
                    VehicleDirectionName.SetDefaults();
            }
            LoadVideoSourceConfiguration(reader);
            // -1.0 marks an absent limit, which restores the maximum. A stored value is clamped to
            // the maximum: stored 25 with a maximum of 15 gives 15, and with no maximum it is used
            // as is.
            var processingFpsLimit = reader.TryReadParameter("ProcessingFpsLimit", -1.0);
            if (processingFpsLimit == -1.0)
            {
                ProcessingFpsLimit = MaxProcessingFpsLimit;
            }
            else
            {
                ProcessingFpsLimit = MaxProcessingFpsLimit == null
                    ? processingFpsLimit
                    : Math.Min(processingFpsLimit, MaxProcessingFpsLimit.Value);
            }
            if (VideoProcessAlgorithms != null)
            {
                // When this section is missing, the algorithms keep their current configurations.
                // When it exists, each algorithm receives a fresh default configuration, overlaid
                // with stored values if its own section is present.
                var vpaReader = reader.TryGetChildStorage("VideoPreprocessing");
                if (vpaReader != null)
                {
                    foreach (IVideoProcessAlgProvider alg in VideoProcessAlgorithms)
                    {
                        IVideoProcessAlgConfiguration config = alg.CreateDefaultConfiguration();
                        if (config != null)
                        {
                            var configReader = vpaReader.TryGetChildStorage(alg.AlgorithmName);
                            if (configReader != null)
                                config.Load(configReader);
                            alg.Configuration = config;
                        }
                    }
                }
            }
            if (ProcessUnit != null)
            {
                var puReader = reader.TryGetChildStorage("ProcessUnit");
                if (puReader != null)
                    ProcessUnitConfiguration.Load(puReader);
            }

            Features.LoadConfiguration(reader);

            // Each stored id is relinked through LinkVideoChannel, so an id without a matching
            // kernel channel, or a duplicate, throws.
            _linkedChannels.Clear();
            var linkedChannelsReader = reader.TryGetChildStorage("LinkedChannels");
            if (linkedChannelsReader != null)
            {
                foreach (var subReader in linkedChannelsReader.GetChildStorages())
                {
                    var linkedChannel = new LinkedVideoChannel(subReader);
                    LinkVideoChannel(linkedChannel.Id);
                }
            }
        }

        /// <summary>
        /// Resolves the provider by saved type name, falling back to the default. It creates a new
        /// source only when the provider info differs from the current one, and otherwise reapplies
        /// settings to the current source. Settings are loaded into the source before
        /// SetVideoSource attaches it.
        /// </summary>
        private void LoadVideoSourceConfiguration(IObjectStorageReader reader)
        {
            string videoSourceProviderName = reader.TryReadParameter("VideoSourceType", "Value", string.Empty);
            VideoSourceInfo videoSourceInfo = Kernel.VideoManager.GetVideoSourceProvider(videoSourceProviderName)
                ?? Kernel.VideoManager.DefaultVideoSource;
            var vsSettingsReader = reader.TryGetChildStorage("VideoSource");
            IVideoSourceConfiguration config = videoSourceInfo.Provider.TryGetConfiguration();
            IVideoSource videoSource = _videoSourceInfo != videoSourceInfo
                ? videoSourceInfo.Provider.CreateVideoSource() : VideoSource;
            if (vsSettingsReader != null && config != null)
                config.LoadVideoSourceConfiguration(videoSource, vsSettingsReader);
            SetVideoSource(videoSourceInfo, videoSource);
        }
        #endregion


        public void RegisterFeature(IVideoChannelFeature feature)
        {
            Verify.Argument.IsNotNull(feature, "feature");
            Features.Add(feature);
        }

        /// <summary>
        /// The factory receives the same context as the built-in features, giving it the channel's
        /// matrices and signal callbacks.
        /// </summary>
        public void RegisterFeature(Func<IVideoChannelContext, IVideoChannelFeature> createFeature)
        {
            Verify.Argument.IsNotNull(createFeature, "createFeature");
            Features.Add(createFeature(_videoChannelContext));
        }

        /// <summary>
        /// The controls are built for the current source and the matrix type the converter
        /// currently prefers.
        /// </summary>
        public IEnumerable<ISetupControl> CreateVideoProcessAlgorithmsSetupControls()
        {
            return _videoFrameProcessor.CreateSetupControls(VideoSource, _videoPreProcess.PreferredMatrixType);
        }

        public void SetMotionState(bool state)
        {
            ProcessUnit?.SetMotionState(state);
        }

        /// <summary>
        /// Changes the parameter only when a unit with parameters exists, inside the modification
        /// scope that Modify returns.
        /// </summary>
        public void SetMotionDetectMethod(MotionDetectMethod method)
        {
            ProcessUnitParameters source = ProcessUnit?.Configuration?.Parameters;
            if (ProcessUnit != null && source != null)
            {
                using (var modification = ProcessUnit.Configuration.Modify())
                {
                    modification.SetValue(p => p.MotionDetectMethod, method);
                }
            }
        }

        public MotionDetectMethod GetMotionDetectMethod()
        {
            // Returns None when there is no unit, configuration or parameter set.
            return ProcessUnit?.Configuration?.Parameters?.MotionDetectMethod ?? MotionDetectMethod.None;
        }

        public void SetVideoSource(VideoSourceInfo vstype)
        {
            // Always creates a new source from the provider, even for the current info, so
            // SetVideoSource replaces the old source.
            SetVideoSource(vstype, vstype.Provider.CreateVideoSource());
        }

        /// <summary>
        /// Throws if already working. It resets the converter input, starts video, then starts
        /// processing. IsWorking becomes true and Started is raised even if the source failed to
        /// open or the unit was not ready, since those failures are only logged.
        /// </summary>
        public void Start()
        {
            Verify.State.IsFalse(IsWorking, "VideoChannel already started.");
            DisableBufferOnStart();
            StartVideo();
            StartProcessing();
            IsWorking = true;
            OnStarted();
        }

        /// <summary>
        /// Calling Stop while not working does nothing. Processing stops before video, the reverse
        /// of Start.
        /// </summary>
        public void Stop()
        {
            if (!IsWorking)
                return;

            StopProcessing();
            StopVideo();
            IsWorking = false;
            OnStopped();
        }
    }
}
