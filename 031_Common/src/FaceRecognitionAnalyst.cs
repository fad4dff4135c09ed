using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ScheduledReports;
using CommonTools.RegistryKey;
using FaceRecognition;
using FaceRecognition.Commands;
using FaceRecognition.Settings;

/// <summary>
/// Модуль анализа видеопотока.
/// </summary>
public abstract class FaceRecognitionAnalyst : VideoAnalyst, IScheduledReportGenerator
{
    #region fields

    /// <summary>
    /// Ширина видеопотока
    /// </summary>
    protected int FrameWidth;

    /// <summary>
    /// Высота видеопотока
    /// </summary>
    protected int FrameHeight;

    /// <summary>
    /// Флаг, проинициализирован ли модуль
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// Производятся ли действия с выгружаемыми ресурсами?
    /// </summary>
    private bool onDispose;

    /// <summary>
    /// Ядро лицензирования. Инициализируется и читается один раз при запуске.
    /// </summary>
    private IFaceEngine licensedKernel;

    // Модули ядра модуля распознавания лиц
    private IIndexSerializer facesController;
    private IFaceRecognizer faceEngine;
    private IFaceStorage pairedDataController;
    private bool isIniFailed;

    private readonly IFaceChannel tempSettingsInformationKeeper = new FaceChannelHost();

    private CacheUpdater faceReportGenerator;

    private ChannelState cache;

    private ChannelTracker dataSourceLocalReplica;

    private FaceCache channelForlService;

    private FaceEventProcessor faceEventProcessor;

    private ChannelNotifier channelNotifier;

    private ScheduledReportGenerator faceReportWorker;
    #endregion

    #region methods

    protected FaceRecognitionAnalyst() { }

    protected abstract string GetRegistryValueName();

    protected abstract IFaceEngine CreateFaceSdk();

    public override VAPixelFormat PixelFormat => GetPixelFormat();

    public VAPixelFormat GetPixelFormat()
    {
        // Before initialization, or without a recognizer, Bgr is reported so the host still has a
        // valid format.
        if (!isInitialized || faceEngine == null)
        {
            return VAPixelFormat.BGR24;
        }

        return faceEngine.GetPixelFormat();
    }

    /// <summary>
    /// Альтернативный метод визуального предоставления настроек анализатора.
    /// При необходимости анализатор может предоставить собственный интерфейс настройки.
    /// Если такой набор настроек отсутствует, анализатор должен вернуть null. В этом случае
    /// будет использован набор свойств для настроек, возвращаемых 
    /// </summary>
    /// <param name="settingsId">
    /// Идентификатор настроек - комбинация идентификаторов стороннего анализатора &
    /// имени конфигурации. При одновременной работе нескольких разных настроек для одного модуля анализа
    /// каждая из конфигураций будет обработана в отдельном вызове метода MergePluginSettings.
    /// Необходимо учесть этот факт и по возможности соблюсти консистентность данных.
    /// </param>
    /// <param name="host">
    /// Свойство, хранящее физический путь к запускаемому exe-файлу сервера видеонаблюдения.
    /// </param>
    /// <param name="configuration">
    /// Набор настроек по умолчанию
    /// </param>

    public override PluginSettings SetSettings(
        Guid settingsId, ISettingsHost host, PluginSettings configuration)
    {
        // The host's settings are returned unchanged, so no custom settings UI is offered.
        return configuration;
    }

    /// <summary>
    /// Возвращает дополнительную информацию от сторонних модулей анализа в ответ 
    /// на запрос от сервера 
    /// </summary>
    /// <returns></returns>
    public override object GetAdditionalInfo()
    {
        LogManager.LogDebug("Запрошена дополнительная информация о модуля распознавания лиц.");

        // An empty object is returned, so no debug details are exposed.
        return new object();
    }

    /// <summary>
    /// Инициализация модуля анализа. Вызывается после создания экземпляра объекта в памяти.
    /// </summary>
    /// <param name="guid">
    /// Уникальный идентификатор модуля анализа, который будут реализовывать ваш производный класс.
    /// Должен быть сгенерирован с помощью guidgen (tools->guid generator)
    /// </param>
    /// <param name="hostToolSet">
    /// Набор инструментов, предоставляемых сервером для применения и использования модулями анализа.
    /// </param>
    /// <param name="pluginEnv">
    ///  в том числе настройки плагина и параметры окружения сервера видеонаблюдения.
    /// </param>
    public override void Initialize(
        Guid guid, IPluginAnalystToolSet hostToolSet, PluginEnvironment pluginEnv)
    {
        try
        {
            // с unmanaged dll могут быть проблемы на x32
            if (!Environment.Is64BitProcess)
            {
                LogManager.LogError(
                    "Модуль распознавания лиц запущен не на x64, что может привести к проблемам.");
            }

            LogManager.LogDebug("Начинаем инициализацию модуля распознавания лиц.");

            var pluginSettings = pluginEnv.pluginSettings;
            var faceSettings = new FaceSettings()
            {
                ChannelSettings = pluginSettings.channelSpecificSettings as ChannelSettings ?? new ChannelSettings(), 
                GeneralSettings = pluginSettings.generalSettings as GeneralSettings ?? new GeneralSettings()
            };

            try
            {
                var sdkBasePath = GetPathToSdk();
                LogManager.LogInfo("SDK Path: " + sdkBasePath);

                // Инициализация SDK распознавания лиц
                licensedKernel = CreateFaceSdk();
                licensedKernel.Initialize(sdkBasePath, faceSettings);

                facesController = licensedKernel.GetIndexSerializer();

                // The database file is expected under the SDK folder, for example
                // "<sdk>\database\FRDatabase2.fdb".
                string mainDatabasePath = System.IO.Path.Combine(sdkBasePath, "database\\FRDatabase2.fdb");

                var complexString = new FaceDatabaseConfig(mainDatabasePath);

                var gs = faceSettings.GeneralSettings;

                // A dedicated server replaces the local database file with a network connection.
                // The file path is still passed to the config and to the paired data controller.
                if (gs.IsDedicated)
                {
                    complexString.IP = gs.IpAddress;
                    complexString.port = gs.Port;
                    complexString.user = gs.User;
                    complexString.password = gs.Password;
                    complexString.IsLocalhost = false;
                }

                channelForlService = new FaceCache(complexString, tempSettingsInformationKeeper);

                cache = new ChannelState();
                dataSourceLocalReplica = new ChannelTracker(cache, channelForlService);
                // StartChannel is async void and returns at its first await. The notifier is
                // created about 5000 ms later, so channelNotifier can still be null during the
                // rest of Initialize and in ReleaseResources.
                StartChannel(guid);

                faceReportGenerator = new CacheUpdater(cache, channelForlService);
                // 20000 is passed to the cache updater as is. Its meaning is defined by
                // CacheUpdater.
                faceReportGenerator.Initialize(20000);
                // Waits at most 60000 ms for the first cache load. On timeout it only logs, and
                // initialization continues with a possibly empty cache.
                if (!faceReportGenerator.WaitForInitialization(60000))
                {
                    LogManager.LogError("Не удалось дождаться инициализации обновления кэша...");
                }

                // Инициализация контроллера распознавания
                pairedDataController =
                    FaceRecognizerLocator.FaceRecognizerFactory.CreatePairedDataController(
                        mainDatabasePath,
                        licensedKernel,
                        dataSourceLocalReplica);

                faceEventProcessor = new FaceEventProcessor(pairedDataController,
                    facesController, dataSourceLocalReplica, faceSettings);
                // Events from the processor go through GenerateEvent to the host, the same
                // callback the keeper receives.
                faceEventProcessor.EventFired += GenerateEvent;

                faceReportWorker = new ScheduledReportGenerator(
                    hostToolSet.ArchiveEventsReader, dataSourceLocalReplica, guid);

                isInitialized = true;
                LogManager.LogDebug("Модуль распознавания лиц инициализирован.");
            }
            catch (Exception ex)
            {
                LogManager.LogException(
                    ex,
                    "Не удалось инициализировать модуль. "
                    +
                    "Ошибка лицензирования. Проверьте лицензию и правильность установки SDK распознавания лиц."
                );

                // Marks the failure so the finally block shuts the keeper down. isInitialized
                // stays false, so ProcessFrame never analyses frames.
                isIniFailed = true;
            }
            finally
            {
                // Runs on both success and failure, so the keeper is always given the callbacks.
                // On failure, facesController, pairedDataController or dataSourceLocalReplica may
                // still be null here, and the keeper is shut down right after.
                tempSettingsInformationKeeper.Initialize(faceSettings.ChannelSettings,
                    facesController, pairedDataController,
                    GenerateEvent, dataSourceLocalReplica);

                if (isIniFailed)
                {
                    tempSettingsInformationKeeper.Shutdown();
                }
            }
        }
        catch (OutOfMemoryException) { throw; }
        catch (Exception ex)
        {
            LogManager.LogException(
                ex,
                "Произошла ошибка в процессе инициализации модуля распознавания лиц"
            );
        }
    }
    /// <summary>
    /// Функция обработки видеоданных - метод, где ожидается самая большая интенсивность вызова. 
    /// </summary>
    /// <param name="data">
    /// Растровые данные ассоциированного исходного видеопотока 
    /// </param>
    /// <param name="motionMap">
    ///  Наиболее свежая карта движения
    /// </param>
    /// <param name="background"> 
    /// Текущее состояние фона
    /// </param>
    public override void Process(ImageData data, MotionMap motionMap, BackgroundImage background)
    {
        try
        {
            // FrameWidth and FrameHeight start at zero, so the first frame after initialization
            // always counts as a size change. That frame only rebuilds the recognizer and is not
            // searched for faces.
            var isFrameSizeChanged = this.FrameWidth != data.Width || this.FrameHeight != data.Height;

            if (isInitialized && isFrameSizeChanged)
            {
                LogManager.LogDebug("Размер видеопотока изменился: " +
                    $"был {this.FrameWidth}x{this.FrameHeight}, " +
                    $"стал {data.Width}x{data.Height}"
                );

                this.FrameWidth = data.Width;
                this.FrameHeight = data.Height;

                ReAdjustDimensions();
            }
            else if (motionMap != null && isInitialized && !onDispose)
            {
                // faceEngine is created only in ReAdjustDimensions and becomes null again if the
                // kernel returns no recognizer. Until then, frames are skipped.
                if (faceEngine == null) { return; }

                var tm = data.Timestamp;
                var w = data.Width;
                var h = data.Height;
                var buffer = data.Data;

                // Faces still pending from the previous frame are discarded before this frame's
                // results are added, so events come only from the latest search.
                faceEventProcessor.ThrowAwayUnhandledFaces();

                var stubs = faceEngine.Search(
                    tm, buffer, w, h, data.Stride);

                foreach (var stub in stubs)
                {
                    faceEventProcessor.AddFace(stub);
                }
            }
        }
        catch (Exception e)
        {
            LogManager.LogException(e, "Ошибка при попытке обработать кадр");
        }
    }
    #region Передача внедренного функционала в EventAnalyst
    /// <summary>
    /// Метод для обработки команд, принимаемых из внешнего источника
    /// </summary>
    /// <param name="commandObj">
    /// Параметры команды. Необходимо использовать сериализуемые типы (т.е. помеченные атрибутами SerializableAttribute)
    /// </param>
    public override object ProcessCommand(object commandObj)
    {
        var command = commandObj as FaceCommand;

        // Anything other than a FaceCommand yields null without touching the keeper.
        if (command == null) { return null; }

        var task = Task.Run(async () =>
        {
            // faceEngine is read when the task runs and may be null before the first frame or
            // after a failed resize.
            return await tempSettingsInformationKeeper.HandleCommandAsync(command, faceEngine);
        });

        // Blocks the calling thread for up to 60000 ms. The command keeps running in the
        // background after the TimeoutException.
        if (!task.Wait(60000))
        {
            throw new TimeoutException("Face->ProcessCommand");
        }

        return task.Result;
    }

    public override void Dispose()
    {
        try
        {
            // Makes repeated calls a no-op. Setting onDispose first also stops ProcessFrame from
            // starting new searches.
            if (onDispose) return; onDispose = true;
            pairedDataController = null;
            channelNotifier?.Dispose();
            faceReportGenerator?.Dispose();
            // Dispose order runs from dependents to the kernel; licensedKernel is disposed last
            // because the other parts were obtained from it.
            if (faceEngine != null) faceEngine.Dispose();
            facesController = null;
            faceEventProcessor?.Dispose();
            licensedKernel?.Dispose();

            // A full collection is forced after releasing the SDK objects. SuppressFinalize keeps
            // the finalizer from running again for this instance.
            GC.Collect();
            GC.SuppressFinalize(this);
        }
        catch (Exception e)
        {
            LogManager.LogException(e, string.Empty);
        }
    }

    /// <summary>
    /// Runs detached from Initialize. Exceptions thrown after the delay are not caught by
    /// Initialize's handlers.
    /// </summary>
    private async void StartChannel(Guid unitGuid)
    {
        await System.Threading.Tasks.Task.Delay(5000);

        channelNotifier =
                new ChannelNotifier(unitGuid);

        channelNotifier.OnSelectedChannelsSetChanged += OnSelectedChannelsSetChanged;

        await channelNotifier.Initialize();
    }

    private void OnSelectedChannelsSetChanged(int moduleId)
    {
        dataSourceLocalReplica.SelectedModuleId = moduleId;

        // The module id reaches the shared cache only once the kernel reports ready. The tracker
        // always receives it.
        if (licensedKernel.IsReady)
        {
            cache.SelectedModuleId = moduleId;
        }
    }

    private void ReAdjustDimensions()
    {
        try
        {
            LogManager.LogDebug("Начинаем подстройку анализатора под изменившееся разрешение видеопотока");

            // The old recognizer is disposed before Configure, so no recognizer built for the
            // previous resolution stays in use.
            faceEngine?.Dispose();
            licensedKernel.Configure(FrameWidth, FrameHeight);

            faceEngine = licensedKernel.GetRecognizer();

            if (faceEngine == null)
            {
                // Without a recognizer the keeper is shut down, and ProcessFrame skips frames
                // until a later size change produces one.
                tempSettingsInformationKeeper.Shutdown();
            }

            LogManager.LogDebug("Подстройка анализатора завершена");
        }
        catch (Exception ex)
        {
            tempSettingsInformationKeeper.Shutdown();
            LogManager.LogException(ex, "AdjastImageSize");
        }
    }

    #region Load SDK
    private string GetPathToSdk()
    {
        var envPathDefault =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "LtvGorizontFace\\");

        // The registry view follows process bitness, so a 32-bit process reads the 32-bit view,
        // not the 64-bit one.
        var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(
            Microsoft.Win32.RegistryHive.LocalMachine,
            Environment.Is64BitProcess
                ? Microsoft.Win32.RegistryView.Registry64
                : Microsoft.Win32.RegistryView.Registry32);

        var key = RegistryPaths.GetCompanyKeyPath(
            @"Face\",
            RegistryKeyLocation.Default);

        var regKey = baseKey.OpenSubKey(key, false);
        // A missing key or a missing value both fall back to the default folder under Program
        // Files.
        if (regKey == null) { return envPathDefault; }

        var valueName = GetRegistryValueName();
        // The value name comes from the derived class, so each variant can point to its own SDK
        // installation.
        return (string)regKey.GetValue(valueName, envPathDefault);
    }
    #endregion

    #region Commands

    public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, System.Threading.CancellationToken token)
    {
        // faceReportWorker is set only when initialization succeeds. After a failure this call has
        // no worker.
        return await faceReportWorker.GenerateReportAsync(reportSettings, token);
    }

    /// <summary>
    /// A new capability object is built on every read.
    /// </summary>
    public IScheduledReportCapability Capability => new FaceScheduledReportCapability();
    #endregion
    #endregion
    #endregion
}
