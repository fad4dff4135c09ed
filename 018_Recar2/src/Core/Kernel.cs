using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.AppUtility;
using Dalledor.AppUtility.Software;
using Dalledor.Diagnostics;
using Dalledor.Diagnostics.Logs;
using Dalledor.Framework;
using Dalledor.IPL.Primitives;
using Dalledor.Localization;
using Dalledor.Storage;
using Recar2.Algorithms;
using Recar2.Protection;

namespace Recar2.Core {
  /// <summary>
  /// Represents VideoRecognizer2 kernel.
  /// </summary>
  /// <since>2.40.0.0</since>
  internal sealed class Kernel: IVideoChannelContainer, IDisposable {
    #region Infrastructure
    /// <summary>
    /// Runs once, before the first use of Kernel. Log is static readonly and can only be assigned
    /// here.
    /// </summary>
    static Kernel() {
      LocalizationScope = new LocalizationScope("Recar2.Core");
      Log = LogManager.GetCurrentClassLog();
      Locales.LoadFromAssembly(typeof(Kernel).Assembly);
    }

    /// <summary>
    /// Shared by all Kernel instances.
    /// </summary>
    private static readonly ILog Log;
    #endregion
    private readonly IProtectionService _protectionService;
    private KernelWorkReporter _kernelWorkReporter;
    private readonly ModelsRepository _modelsRepository;
    private IDisposable _logSubsystemToken;
    private readonly List<IKernelFeature> _kernelFeatures;
    private readonly bool _ownsProtectionService;
    #region Events & management
    /// <summary>
    /// Occurs when image was taken from camera and stored in memory.
    /// </summary>
    /// <since>2.40.0.0</since>
    public event EventHandler<ChannelMatrixUpdatedEventArgs> MatrixUpdated;

    /// <summary>
    /// Occurs when one of <see cref="IVideoChannel"/> detected movement in video-flow.
    /// </summary>
    /// <since>2.40.0.0</since>
    public event EventHandler<MotionDetectedEventArgs> MotionDetected;

    /// <summary>
    /// Occurs when some video-channel of Kernel recognized license plate.
    /// </summary>
    /// <since>2.40.0.0</since>
    public event EventHandler<RecognizedEventArgs> NumberRecognized;

    /// <summary>
    /// Occurs when <see cref="Kernel"/> is stopping.
    /// </summary>
    /// <since>2.40.0.0</since>
    public event EventHandler Stopping;

    /// <summary>
    /// Occurs when <see cref="Kernel"/> is disposing.
    /// </summary>
    /// <since>2.40.0.0</since>
    public event EventHandler Disposing;

    /// <summary>
    /// Occurs when <see cref="Kernel"/> is disposed.
    /// </summary>
    /// <since>2.40.0.0</since>
    public event EventHandler Disposed;

    /// <summary>
    /// Raises the Kernel.Disposing event.
    /// </summary>
    /// <since>2.40.0.0</since>
    private void OnDisposing() {
      Disposing?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the Kernel.Disposed event.
    /// </summary>
    /// <since>2.40.0.0</since>
    private void OnDisposed() {
      Disposed?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Scope for localization.
    /// </summary>
    private static LocalizationScope LocalizationScope { get; }

    /// <summary>
    /// Gets registered kernel features.
    /// </summary>
    /// <since>2.40.0.0</since>
    public IReadOnlyCollection<IKernelFeature> Features {
      get { return _kernelFeatures; }
    }

    /// <summary>
    /// Режим работы видеоканалов.
    /// </summary>
    public VideoChannelMode VideoChannelsMode { get; }

    /// <summary>
    /// Установки моделей
    /// </summary>
    public ModelsSettings ModelsSettings {
      get { return _modelsRepository.Settings; }
    }

    /// <summary>
    /// Gets a value indicating whether the advanced mode for user is on.
    /// </summary>
    /// <since>2.40.0.0</since>
    public bool AdvancedMode { get; set; }

    /// <summary>
    /// Gets value indicating whether <see cref="Kernel"/> has been initialized. <see cref="Kernel"/> must be initialized before is may be usable.
    /// </summary>
    /// <seealso cref="Initialize"/>
    /// <since>2.40.0.0</since>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Gets value indicating whether <see cref="Kernel"/> is disposed.
    /// </summary>
    /// <since>2.40.0.0</since>
    public bool IsDisposed { get; private set; }

    /// <summary>
    /// Gets value indicating whether is at least one <see cref="VideoChannel"/> is working.
    /// </summary>
    /// <since>2.40.0.0</since>
    public bool IsWorking {
      get { return _videoChannels.Exists(videoChannel => videoChannel.IsWorking); }
    }

    /// <summary>
    /// Gets the count of channel allowed image processing.
    /// </summary>
    /// <since>2.40.0.0</since>
    public int ImageProcessChannelCount { get; }

    /// <summary>
    /// Gets the count of allowed video processing channels.
    /// </summary>
    /// <since>2.40.0.0</since>
    public int VideoProcessChannelCount { get; }

    /// <summary>
    /// Gets the count of channel allowed video-only recording.
    /// </summary>
    /// <since>2.40.0.0</since>
    public int VideoOnlyViewChannelCount { get; }

    /// <summary>
    /// Gets the list of all <see cref="VideoChannel"/>s.
    /// </summary>
    /// <since>2.40.0.0</since>
    public IReadOnlyList<VideoChannel> VideoChannels => _videoChannels.AsReadOnly();

    /// <summary>
    /// Gets the collection of groups of video channels.
    /// </summary>
    public VideoChannelGroupsCollection VideoChannelGroups { get; }

    /// <summary>
    /// Gets the <see cref="VideoSourceManager"/>.
    /// </summary>
    public VideoSourceManager VideoManager { get; }

    /// <summary>
    /// Параметры помощника принятия решения.
    /// </summary>
    public DecisionHelperConfiguration DecisionHelperConfiguration { get; }

    /// <summary>
    /// Помощник принятия решения.
    /// </summary>
    public DecisionHelper DecisionHelper { get; }

    /// <summary>
    /// Возвращает владельца ключа защиты или имя владельца в случае раннего ограниченного доступа к функциям.
    /// </summary>
    public string Owner {
      get { return _protectionService.GetOwner(); }
    }

    /// <summary>
    /// Временной диапазон доступности всех программных функций без ограничений.
    /// </summary>
    public TimeSpan TrialTimeLimit {
      get { return _protectionService.TrialTimeLimit; }
    }

    /// <summary>
    /// Оставшееся время лицензии с момента запуска программы. Этот временной диапазон определяется на основании лицензионного файла.
    /// </summary>
    public TimeSpan LicenseLeftTime {
      get { return _protectionService.LicenseLeftTime; }
    }

    /// <summary>
    /// Дата лимита техподдержки.
    /// </summary>
    public DateTime SupportTechLimitDate {
      get { return _protectionService.SupportTechLimitDate; }
    }

    /// <summary>
    /// Лицензионные ограничения.
    /// </summary>
    internal LicenseConstraints LicenseConstraints {
      // Null when the protection service is not a ProtectionService, for example a caller-supplied
      // implementation.
      get { return (_protectionService as ProtectionService)?.LicenseConstraints; }
    }

    #endregion
    #region Fields
    /// <summary>
    /// Channel Ids are assigned consecutively in CreateVideoChannels, so the list order matches Id
    /// order.
    /// </summary>
    private readonly List<VideoChannel> _videoChannels = new List<VideoChannel>();
    /// <summary>
    /// Holds the Ids of image channels whose ProcessImage call is in progress. Only the key
    /// matters; the bool value is never read.
    /// </summary>
    private readonly ConcurrentDictionary<int, bool> _isBusyProcessImageChannel = new ConcurrentDictionary<int, bool>();
    #endregion

    /// <summary>
    /// Initializes new instance of the <see cref="Kernel"/> with specified parameters.
    /// </summary>
    /// <param name="parameters">Kernel initialization parameters.</param>
    /// <exception cref="ProtectionException"/>
    public Kernel(KernelInitializationParameters parameters) {
      Verify.Argument.IsNotNull(parameters, "parameters");
      try {
        // Version info comes from the caller's assembly when one is given, otherwise from this
        // one.
        var assemblyInfo = new AssemblyInfo(parameters.VersionAssembly ?? typeof(Kernel).Assembly);
        if (parameters.UseIntegratedLogSubsystem) {
          // The token is kept so the log subsystem can be shut down last in Dispose, or in the
          // catch block if construction fails.
          _logSubsystemToken = LogSubsystem.Initialize(assemblyInfo, parameters.LogDirectory);
        }
        if (parameters.LogSystemInfo) {
          Log.InfoFormat("Starting {0}, {1} bit.", assemblyInfo.GetApplicationFullName(), Environment.Is64BitProcess ? "64" : "32");
          Log.InfoFormat("OS: {0}, {1}-bits. MS .NET Framework Runtime {2}.", Environment.OSVersion, Environment.Is64BitOperatingSystem ? "64" : "32", Environment.Version);
          Log.InfoFormat("CPU: {0}, Memory: {1}.", Hardware.Processor, Hardware.Memory);
        }
        
        // A missing runtime is only logged; construction continues.
        if (!VCRedistChecker.IsInstalled(PlatformToolset.vc140)) {
          Log.Error("Microsoft Visual C++ 2015 Redistributable not installed!");
        }

        // Only a protection service the kernel created itself is disposed by it. A caller-supplied
        // one stays the caller's to dispose.
        _ownsProtectionService = parameters.ProtectionService == null;
        _protectionService = parameters.ProtectionService ??
          new ProtectionService(new ProtectionServiceParameters {
            ProgramKind = parameters.ProgramKind,
            AllowRemoteDongles = parameters.AllowRemoteKeys,
            ProtectionActivateController = parameters.ProtectionActivateController,
            LicenseFileLocation = parameters.LicenseFileLocation
          });
        if (LicenseLeftTime != TimeSpan.MaxValue) {
          Log.Info(String.Format("License remaining time: {0} days.", (int)LicenseLeftTime.TotalDays));
        }
        if (SupportTechLimitDate != DateTime.MinValue) {
          Log.Info(String.Format("Tech support limit date: {0:d}.", SupportTechLimitDate));
        }
        // Date validity is checked before any channel or model is set up. Start, ProcessImage and
        // ProcessImageByVariants check it again.
        _protectionService.ValidAllowDate();
        // Mode precedence: ForcedRealTime by default, Normal when the licence caps FPS below 10,
        // and Default on tablets regardless. Example: FpsLimit 5 gives Normal, but Default on a
        // tablet.
        VideoChannelsMode = VideoChannelMode.ForcedRealTime;
        var ps = _protectionService as ProtectionService;
        if ((ps != null) && (ps.LicenseConstraints != null) && ps.LicenseConstraints.IsFpsLimitEnabled && (ps.LicenseConstraints.FpsLimit < 10)) {
          VideoChannelsMode = VideoChannelMode.Normal;
        }
        if (parameters.IsTablet) {
          VideoChannelsMode = VideoChannelMode.Default;
        }

        // The video manager must exist before CreateVideoChannels, which assigns its
        // DefaultVideoSource to channels.
        VideoChannelGroups = new VideoChannelGroupsCollection(this);
        VideoManager = new VideoSourceManager();

        Log.Info("Detecting models & stencils...");

        _modelsRepository = new ModelsRepository(_protectionService.GetDecoder(), new ProtectionServiceModelPrincipal(_protectionService), DirectoryNameGenerator.FromAssemblyLocation(typeof(Kernel).Assembly));
        _protectionService.DongleInserted += ProtectionServiceOnDongleInserted;
        _protectionService.DonglePulled += ProtectionServiceOnDonglePulled;
        // Each count comes from the protection service given the requested count, so the licence,
        // not the caller, decides how many channels exist.
        VideoProcessChannelCount = _protectionService.GetVideoChannelsCount(ChannelIntend.VideoProcess, parameters.VideoProcessChannelCount);
        VideoOnlyViewChannelCount = _protectionService.GetVideoChannelsCount(ChannelIntend.VideoView, parameters.VideoOnlyViewChannelCount);
        ImageProcessChannelCount = _protectionService.GetVideoChannelsCount(ChannelIntend.ImageProcess, parameters.ImageProcessChannelCount);
      
        DecisionHelperConfiguration = new DecisionHelperConfiguration();
        DecisionHelper = new DecisionHelperFactory(DecisionHelperConfiguration, parameters.KnownPlatesListProvider).Create();

        // Channels are created before process units, because CreateProcessUnits iterates the
        // channel list.
        CreateVideoChannels();
        CreateProcessUnits(parameters);
        _kernelFeatures = new List<IKernelFeature>();
      }
      catch (Exception ex) {
        // Unwinds only what may already exist, then rethrows with the original stack. Handlers are
        // detached before an owned service is disposed.
        if (_protectionService != null) {
          _protectionService.DongleInserted -= ProtectionServiceOnDongleInserted;
          _protectionService.DonglePulled -= ProtectionServiceOnDonglePulled;
          if (_ownsProtectionService) {
            (_protectionService as IDisposable)?.Dispose();
          }
        }
        VideoManager?.Dispose();
        // Releases process units of channels created before the failure.
        foreach (var videoChannel in VideoChannels) {
          videoChannel.ProcessUnit?.Dispose();
        }
        DecisionHelper?.Dispose();
        // Logged before the log subsystem token is released, so the failure still reaches the log.
        Log.Fatal("Kernel failed to load.", ex);
        if (_logSubsystemToken != null) {
          _logSubsystemToken.Dispose();
          _logSubsystemToken = null;
        }
        throw;
      }
    }
        /// <summary>Releases resources</summary>
    /// <since>2.40.0.0</since>
    public void Dispose() {
      // Repeated calls do nothing.
      if (IsDisposed) {
        return;
      }

      // Subscribers see Disposing while the kernel and its channels are still intact.
      OnDisposing();

      // The reporter exists only after Initialize.
      if (_kernelWorkReporter != null) {
        _kernelWorkReporter.Dispose();
        _kernelWorkReporter = null;
      }

      // Dongle handlers are detached first, so a dongle event cannot suspend or resume channels
      // while they are torn down.
      _protectionService.DongleInserted -= ProtectionServiceOnDongleInserted;
      _protectionService.DonglePulled -= ProtectionServiceOnDonglePulled;

      try {
        // Stop verifies the kernel is not disposed, so it must run before IsDisposed is set here.
        Stop();
        IsDisposed = true;
        IsInitialized = false;
        // All channels are deinitialized, including ones never initialized. Removing a handler
        // that was never added does nothing.
        foreach (var videoChannel in VideoChannels) {
          DeinitVideoChannel(videoChannel);
        }
        _videoChannels.Clear();

        if (VideoManager != null) {
          // A VideoManager failure is logged on its own, so the decision helper, features and
          // protection service are still released.
          try {
            VideoManager.Dispose();
          }
          catch (Exception ex) when (!ex.IsCritical()) {
            Log.Error(String.Format("{0}.Dispose() failed.", VideoManager.GetType().Name), ex);
          }
        }

        DecisionHelper?.Dispose();
        foreach (var feature in _kernelFeatures) {
          (feature as IDisposable)?.Dispose();
        }
        if (_ownsProtectionService) {
          (_protectionService as IDisposable)?.Dispose();
        }
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error("Kernel.Dispose() failed.", ex);
      }
      finally {
        // Marks the kernel disposed even if cleanup threw partway.
        IsDisposed = true;
      }
      // Released after all cleanup logging, so those messages are still written.
      if (_logSubsystemToken != null) {
        _logSubsystemToken.Dispose();
        _logSubsystemToken = null;
      }
      // Raised last, after all resources and the log subsystem are released.
      OnDisposed();
    }

    /// <summary>
    /// Initializes <see cref="Kernel"/>.
    /// </summary>
    /// <since>2.40.0.0</since>
    public void Initialize() {
      // Initialize may be called only once per instance.
      Verify.State.IsFalse(IsInitialized, "Kernel is already initialized.");
      Verify.State.IsNotDisposed(this, IsDisposed);

      _kernelWorkReporter = new KernelWorkReporter(this);

      // Set before models load. If LoadModels throws, a second Initialize call is rejected as
      // already initialized.
      IsInitialized = true;

      LoadModels();

      // Channel events are forwarded to Kernel subscribers only after this subscription.
      foreach (var videoChannel in VideoChannels) {
        InitVideoChannel(videoChannel);
      }
    }

    /// <summary>
    /// Registers a new instance of kernel plugin.
    /// </summary>
    /// <param name="feature">Plugin implementation that must be registered.</param>
    /// <remarks>
    /// Registered kernel-plugins are started when <see cref="Start"/> method is called and stopped when <see cref="Stop"/> method is called.
    /// </remarks>
    /// <since>2.40.0.0</since>
    public void RegisterFeature(IKernelFeature feature) {
      // A feature is started only by the next Start call, not when it is registered.
      Verify.Argument.IsNotNull(feature, "feature");

      _kernelFeatures.Add(feature);
    }

    /// <summary>
    /// Returns whether or not the video-channel with specific identifier exists.
    /// </summary>
    /// <param name="channelId">Video-channel identifier.</param>
    /// <returns>Whether or not the video-channel with specific identifier exists.</returns>
    /// <since>2.40.0.0</since>
    public bool ChannelExists(int channelId) {
      return _videoChannels.Exists(channel => channel.Id == channelId);
    }

    /// <summary>
    /// Gets the instance of <see cref="VideoChannel"/> by video-channel identifier.
    /// </summary>
    /// <param name="num">Video-channel identifier.</param>
    /// <returns>The instance of <see cref="VideoChannel"/> containing specified identifier.</returns>
    /// <since>2.40.0.0</since>
    public VideoChannel GetChannel(int num) {
      // Throws ArgumentException when no channel has this Id.
      Verify.Argument.IsTrue(ChannelExists(num), "num", "VideoChannel does not exist.");
      Verify.State.IsNotDisposed(this, IsDisposed);

      return VideoChannels.First(channel =>
        channel.Id == num);
    }

    /// <summary>
    /// Starts work of kernel (starts <see cref="VideoChannel"/>s, any features... etc).
    /// </summary>
    /// <since>2.40.0.0</since>
    public void Start() {
      Verify.State.IsNotDisposed(this, IsDisposed);
      Verify.State.IsTrue(IsInitialized, "Kernel must be initialized first.");
      // Start requires at least one channel; a licence that allows none makes it throw.
      Verify.State.IsTrue(VideoChannels.Any(), "No video channels available.");
      _protectionService.ValidAllowDate();

      // Channels already working are skipped. A channel that fails to start is logged, so the
      // others still start.
      foreach (var videoChannel in _videoChannels.Where(ch => !ch.IsWorking)) {
        try {
          videoChannel.Start();
        }
        catch (Exception ex) when (!ex.IsCritical()) {
          Log.Error(String.Format("VideoChannel {0}: failed to start.", videoChannel.Id), ex);
        }
      }

      // Every Start call starts all registered features again. A feature exception propagates to
      // the caller.
      foreach (var feature in _kernelFeatures) {
        feature.Start();
      }
    }

    /// <summary>
    /// Stops work of kernel.
    /// </summary>
    /// <since>2.40.0.0</since>
    public void Stop() {
      Verify.State.IsNotDisposed(this, IsDisposed);
      try {
        // Subscribers get Stopping before features and channels stop.
        Stopping?.Invoke(this, EventArgs.Empty);

        foreach (var feature in _kernelFeatures) {
          feature.Stop();
        }

        // With no channels, only the features are stopped.
        if (_videoChannels.Count == 0) {
          return;
        }

        foreach (var videoChannel in _videoChannels) {
          try {
            videoChannel.Stop();
          }
          catch (Exception ex) when (!ex.IsCritical()) {
            Log.Error(String.Format("VideoChannel {0}: failed to stop.", videoChannel.Id), ex);
          }
        }
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error("Failed to stop kernel.", ex);
      }
    }

    /// <summary>
    /// Программная проверка подписи. Необходим доступ к периферийному устройству защиты. Настоятельно рекомендуется применять только для обращения к критическим функциям или каким-либо запрещенным функциям.
    /// </summary>
    /// <param name="signature">Проверяемая подпись.</param>
    /// <returns>Определяет возможно ли выполнение критичной функции в соответсвии с результатом верификации сообщения.</returns>
    public SignaturePermission VerifySignature(Signature signature) {
      return _protectionService.VerifySignature(signature);
    }

    /// <summary>
    /// Processes image for specific image-processing video-channel.
    /// </summary>
    /// <param name="matrix">Image to be processed.</param>
    /// <param name="channelNum">Video-channel number.</param>
    /// <param name="cancellationToken">Function cancellation token.</param>
    /// <returns>Dynamic sequence containing decisions from each source matrix.</returns>
    /// <threadsafe static="true" instance="false">Method is not thread safe for same channelNum.</threadsafe>
    /// <since>2.40.0.0</since>
    public IEnumerable<Decision> ProcessImage(Matrix matrix, int channelNum, CancellationToken cancellationToken = default (CancellationToken)) {
      Verify.State.IsNotDisposed(this, IsDisposed);
      Verify.State.IsTrue(IsInitialized, "Kernel is not initialized.");

      var videoChannel = GetChannel(channelNum);
      Verify.Argument.IsNotNull(videoChannel.ProcessUnit, "ProcessUnit");
      Verify.Argument.IsTrue(videoChannel.Intended == ChannelIntend.ImageProcess, "channelNum", "Канал не предназначен для обработки изображений.");
      // The check and the mark below are two separate steps. Two concurrent calls for the same
      // channel can both pass, hence the per-channel thread-safety note.
      Verify.Argument.IsFalse(_isBusyProcessImageChannel.ContainsKey(channelNum), "channelNum", "Канал занят обработкой изображения.");
      _protectionService.ValidAllowDate();

      // The busy mark covers only the call that returns the sequence. It is removed before the
      // caller enumerates the result.
      _isBusyProcessImageChannel.AddOrUpdate(channelNum, false, (i, b) => b);
      try {
        // The mark is removed in finally, so a throwing call does not leave the channel busy.
        return videoChannel.ProcessUnit.ProcessImage(matrix, cancellationToken);
      } finally {
        bool removed;
        _isBusyProcessImageChannel.TryRemove(channelNum, out removed);
      }
    }

    /// <summary>
    /// Processes image by variants for specific image-processing video-channel.
    /// </summary>
    /// <param name="matrix">Image to be processed.</param>
    /// <param name="channelNum">Video-channel number.</param>
    /// <param name="cancellationToken">Function cancellation token.</param>
    /// <returns>Sequence of plate variants.</returns>
    /// <threadsafe static="true" instance="false">Method is not thread safe for same channelNum.</threadsafe>
    /// <since>2.40.0.0</since>
    public IEnumerable<PlateVariant> ProcessImageByVariants(Matrix matrix, int channelNum, CancellationToken cancellationToken = default (CancellationToken)) {
      Verify.State.IsNotDisposed(this, IsDisposed);
      Verify.State.IsTrue(IsInitialized, "Kernel is not initialized.");

      VideoChannel videoChannel = GetChannel(channelNum);
      Verify.Argument.IsNotNull(videoChannel.ProcessUnit, "ProcessUnit");
      Verify.Argument.IsTrue(videoChannel.Intended == ChannelIntend.ImageProcess, "channelNum", "Канал не предназначен для обработки изображений.");
      // Same busy-mark rules as ProcessImage: the check and the mark are not atomic, and the mark
      // clears when the sequence is returned.
      Verify.Argument.IsFalse(_isBusyProcessImageChannel.ContainsKey(channelNum), "channelNum", "Канал занят обработкой изображения.");
      _protectionService.ValidAllowDate();

      _isBusyProcessImageChannel.AddOrUpdate(channelNum, false, (i, b) => b);
      try {
        return videoChannel.ProcessUnit.ProcessImageByVariants(matrix, cancellationToken);
      } finally {
        bool removed;
        _isBusyProcessImageChannel.TryRemove(channelNum, out removed);
      }
    }

    /// <summary>
    /// Создает видеоканалы.
    /// </summary>
    private void CreateVideoChannels() {
      // Ids run from 0 in this order: video processing, then view-only, then image processing.
      // Example: counts 2, 1, 1 give Ids 0-1, 2 and 3.
      var channelNum = 0;
      for (var i = 0; i < VideoProcessChannelCount; i++) {
        // Only video-processing channels receive the licence FPS limit.
        var videoChannel = new VideoChannel(this, channelNum++, ChannelIntend.VideoProcess, _protectionService.FpsLimit);
        _videoChannels.Add(videoChannel);
        videoChannel.SetVideoSource(VideoManager.DefaultVideoSource);
        Log.Debug(String.Format("Created VideoChannel #{0} [{1}].", videoChannel, videoChannel.Intended));
      }
      for (var i = 0; i < VideoOnlyViewChannelCount; i++) {
        // View-only channels get no FPS limit and no default video source.
        var videoChannel = new VideoChannel(this, channelNum++, ChannelIntend.VideoView, null);
        _videoChannels.Add(videoChannel);
        Log.Debug(String.Format("Created VideoChannel #{0} [{1}].", videoChannel, videoChannel.Intended));
      }
      for (var i = 0; i < ImageProcessChannelCount; i++) {
        var videoChannel = new VideoChannel(this, channelNum++, ChannelIntend.ImageProcess, null);
        _videoChannels.Add(videoChannel);
        videoChannel.SetVideoSource(VideoManager.DefaultVideoSource);
        Log.Debug(String.Format("Created VideoChannel #{0} [{1}].", videoChannel, videoChannel.Intended));
      }
    }

    private void CreateProcessUnits(KernelInitializationParameters kernelInitializationParameters) {
      foreach (var videoChannel in _videoChannels) {
        var pars = new ProcessUnitInitParameters(videoChannel) {
          Configuration = videoChannel.ProcessUnitConfiguration,
          DecisionHelper = DecisionHelper,
          ModelProvider = _modelsRepository,
          StencilWeightsProvider = _modelsRepository
        };
        if (kernelInitializationParameters.DenormalizeToCyrillic) {
          pars.Flags |= ProcessRfmUnitFlags.DenormalizeToCyrillic;
        }

        // Only video-processing channels, or channels whose intent is the enum default, get a
        // process-unit factory here.
        if ((videoChannel.Intended == ChannelIntend.VideoProcess) || (videoChannel.Intended == default(ChannelIntend))) {
          videoChannel.ProcessUnitFactory =
            new ProcessUnitFactory(pars);
        }
      }
    }

    private void InitVideoChannel(VideoChannel videoChannel) {
      videoChannel.MatrixUpdated += OnVideoChannelMatrixUpdated;
      videoChannel.MotionDetected += OnVideoChannelMotionDetected;
      videoChannel.NumberRecognized += OnVideoChannelNumberRecognized;
    }

    /// <summary>
    /// Undoes InitVideoChannel. A failing Deinit is logged, so the remaining channels are still
    /// deinitialized.
    /// </summary>
    private void DeinitVideoChannel(VideoChannel videoChannel) {
      videoChannel.MatrixUpdated -= OnVideoChannelMatrixUpdated;
      videoChannel.MotionDetected -= OnVideoChannelMotionDetected;
      videoChannel.NumberRecognized -= OnVideoChannelNumberRecognized;

      try {
        videoChannel.Deinit();
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error(String.Format("Deinit failed {0}.", videoChannel), ex);
      }
    }

    private void LoadModels() {
      try {
        _modelsRepository.LoadModels();
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        // Any non-critical load failure surfaces as a ProtectionException with LoadModelFail.
        throw new ProtectionException(ProtectionErrorCode.LoadModelFail, ex);
      }
    }

    /// <summary>
    /// Raises NumberRecognized for callers inside the assembly. Subscriber exceptions are logged,
    /// not passed back to the caller.
    /// </summary>
    internal void RaiseNumberRecognized(RecognizedEventArgs args) {
      try {
        NumberRecognized?.Invoke(this, args);
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error("Kernel.RaiseNumberRecognized() failed.", ex);
      }
    }

    /// <summary>
    /// Processing is suspended on every channel while the dongle is absent. The inserted handler
    /// resumes it.
    /// </summary>
    private void ProtectionServiceOnDonglePulled(object sender, EventArgs args) {
      Log.Fatal("Missing protection dongle, deactivating recognition algorithms.");
      foreach (var videoChannel in VideoChannels) {
        videoChannel.SuspendProcessing();
      }
    }

    private void ProtectionServiceOnDongleInserted(object sender, EventArgs args) {
      Log.Info("Protection dongle detected, re-activating recognition algorithms.");
      foreach (var videoChannel in VideoChannels) {
        videoChannel.ResumeProcessing();
      }
    }

    /// <summary>Pushes the updated matrix to every feature and raises <see cref="MatrixUpdated"/>.</summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="args">Arguments of event.</param>
    /// <since>2.40.0.0</since>
    private void OnVideoChannelMatrixUpdated(object sender, ChannelMatrixUpdatedEventArgs args) {
      // Features receive the frame before Kernel subscribers.
      try {
        foreach (var feature in _kernelFeatures) {
          // Each feature is isolated, so one failing feature does not stop the others or the
          // event.
          try {
            feature.PushMatrix(args);
          }
          catch (Exception ex) when (!ex.IsCritical()) {
            Log.Error(String.Format("{0}.{1} failed.", feature.GetType().Name, nameof(feature.PushMatrix)), ex);
          }
        }
        MatrixUpdated?.Invoke(this, args);
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error("Kernel.VideoChannel_MatrixUpdated failed.", ex);
      }
    }

    /// <summary>Raises <see cref="MotionDetected"/>.</summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="args">Arguments of event.</param>
    /// <since>2.40.0.0</since>
    private void OnVideoChannelMotionDetected(object sender, MotionDetectedEventArgs args) {
      // Subscriber exceptions are logged so they do not propagate back into the raising channel.
      try {
        MotionDetected?.Invoke(this, args);
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error("Kernel.VideoChannel_MotionDetected failed.", ex);
      }
    }

    /// <summary>
    /// Handles any work when one of <see cref="VideoChannel"/>s recognized license plate.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="args">Event arguments.</param>
    /// <since>2.40.0.0</since>
    private void OnVideoChannelNumberRecognized(object sender, RecognizedEventArgs args) {
      // Subscriber exceptions are logged so they do not propagate back into the raising channel.
      try {
        NumberRecognized?.Invoke(this, args);
      }
      catch (Exception ex) when (!ex.IsCritical()) {
        Log.Error(String.Format("Event Kernel.VideoChannel_{0} failed.", "NumberRecognized"), ex);
      }
    }

    /// <summary>
    /// Sections are written only when they have content. LoadConfiguration treats an absent section
    /// as "keep current state", except for channel groups.
    /// </summary>
    public void SaveConfiguration(IObjectStorageWriter writer) {
      Verify.Argument.IsNotNull(writer, "writer");
      Verify.State.IsNotDisposed(this, IsDisposed);

      if (ModelsSettings.Models.Any()) {
        IObjectStorageWriter modelsStorage = writer.BeginChildObject("Models");
        ModelsSettings.Save(modelsStorage);
        writer.EndChildObject(modelsStorage);
      }

      if (DecisionHelper != null) {
        IObjectStorageWriter decisionHelperStorage = writer.BeginChildObject("Decisions");
        DecisionHelperConfiguration.Save(decisionHelperStorage);
        writer.EndChildObject(decisionHelperStorage);
      }

      if (VideoManager.VideoSources.Any()) {
        IObjectStorageWriter videoSourceprovidersStorage = writer.BeginChildObject("VideoSourceProviders");
        VideoManager.SaveConfiguration(videoSourceprovidersStorage);
        writer.EndChildObject(videoSourceprovidersStorage);
      }

      if (VideoChannelGroups.Count != 0) {
        IObjectStorageWriter videoChannelGroupsStorage = writer.BeginChildObject("VideoChannelGroups");
        VideoChannelGroups.SaveConfiguration(videoChannelGroupsStorage);
        writer.EndChildObject(videoChannelGroupsStorage);
      }

      if (_videoChannels.Any()) {
        IObjectStorageWriter videoChannelsStorage = writer.BeginChildObject("VideoChannels");
        foreach (VideoChannel channel in _videoChannels) {
          IObjectStorageWriter videoChannelStorage = videoChannelsStorage.BeginChildObject("VideoChannel");
          // The Id attribute is how LoadConfiguration matches this entry back to a channel.
          videoChannelStorage.WriteAttribute("Id", channel.Id);
          channel.SaveConfiguration(videoChannelStorage);
          videoChannelsStorage.EndChildObject(videoChannelStorage);
        }
        writer.EndChildObject(videoChannelsStorage);
      }
    }

    public void LoadConfiguration(IObjectStorageReader reader) {
      Verify.Argument.IsNotNull(reader, "reader");
      Verify.State.IsNotDisposed(this, IsDisposed);

      IObjectStorageReader modelsStorage = reader.TryGetChildStorage("Models");
      if (modelsStorage != null) {
        ModelsSettings.Load(modelsStorage);
        // Models are reloaded right after their settings. Unlike Initialize, a failure here is not
        // wrapped in ProtectionException.
        _modelsRepository.LoadModels();
      }

      if (DecisionHelper != null) {
        IObjectStorageReader decisionHelperStorage = reader.TryGetChildStorage("Decisions");
        if (decisionHelperStorage != null) {
          DecisionHelperConfiguration.Load(decisionHelperStorage);
        }
      }

      IObjectStorageReader videoSourceprovidersStorage = reader.TryGetChildStorage("VideoSourceProviders");
      if (videoSourceprovidersStorage != null) {
        VideoManager.LoadConfiguration(videoSourceprovidersStorage);
      }

      IObjectStorageReader videoChannelGroupsStorage = reader.TryGetChildStorage("VideoChannelGroups");
      if (videoChannelGroupsStorage != null) {
        VideoChannelGroups.LoadConfiguration(videoChannelGroupsStorage);
      } else {
        // A missing groups section clears existing groups. Other missing sections leave the
        // current settings untouched.
        VideoChannelGroups.Clear();
      }

      IObjectStorageReader videoChannelsStorage = reader.TryGetChildStorage("VideoChannels");
      if (videoChannelsStorage != null) {
        foreach (IObjectStorageReader videoChannelStorage in videoChannelsStorage.GetChildStorages()) {
          int videoChannelId = videoChannelStorage.ReadAttribute<int>("Id");
          // Entries whose Id matches no current channel are ignored, for example when the licence
          // now allows fewer channels.
          VideoChannel videoChannel = _videoChannels.FirstOrDefault(v => v.Id == videoChannelId);
          if (videoChannel != null) {
            videoChannel.LoadConfiguration(videoChannelStorage);
          }
        }
      }
    }
  }
}
