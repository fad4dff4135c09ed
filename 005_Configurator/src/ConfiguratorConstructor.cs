/*
 * Builds the configurator client at startup. Construct resolves services from the service locator,
 * fills the static holders and singletons that other screens read, and starts self-diagnostics and
 * the authentication history. It then builds and shows the main window. The start window view
 * model drives the login, and each successful connection runs OnConnectWasSuccess, which disposes
 * any previous editor, builds a new view-model factory and editor for the received config, and
 * shows the editor page. Run starts the archive info service and Release tears the components
 * down. Once an editor exists, closing the window is intercepted so the editor can decide whether
 * the application may shut down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.DecodedVideo;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics.Handler;
using Gardalor.Services;
using Gardalor.ClientServer;
using Gardalor.GUI.SelfDiagnostics;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Configurator.Common;
using Configurator.ConnectToServer;
using Configurator.MainMenu;
using Configurator.TabAdvanced;
using Configurator.TabApplying;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabPlans;
using GUISDK;
using GUISDK.Controls;
using GUISDK.GuiEngine;
using GUISDK.Themes;
using PluginSettings = Configurator.TabCameras.TabAnalyze.PluginSettings;

namespace Configurator
{
    /// <summary>
    /// Keeps the services resolved in Construct as fields because the window events, the connection
    /// handler, Run and Release use them after Construct has returned.
    /// </summary>
    internal class ConfiguratorConstructor : IConfiguratorConstructor
    {
        private ICommonConfigReader _commonConfigReader;
        private McStyledWindow _mainWindow;
        private ConfiguratorStartWindowVm _mainWindowVm;
        private IssueRaiser _issueRaiser;

        private IDecodedVideoProviderCreator _decodedVideoProviderCreator;
        private ArchiveInfoService _archiveInfoService;
        private ConfiguratorSelfDiagnostics _configuratorSelfDiagnostics;
        private AuthHistoryController _authHistoryController;
        private IFrameDecodingService _frameDecodingService;
        private PluginClientToolSet _pluginClientToolSet;
        private IRtChannelsProvider _rtChannelsProvider;
        private IChannelsConfigReader _channelsConfigReader;
        private IWindowPresenter _windowPresenter;
        /// <summary>
        /// Stays null until the first successful connection. OnClosing uses that null to let the
        /// window close without asking, and each new connection disposes this editor and replaces
        /// it.
        /// </summary>
        private CommonConfigEditorVm _editorVm;
        private IActionSettingsControlFactory _actionSettingsControlFactory;
        private IBotServiceProvider _botServiceProvider;
        /// <summary>
        /// Parsed in Construct. Server IP, port and user name set the application info flag,
        /// IsSmokeTest lets the window close without the editor check, and the whole object is
        /// passed to the start window's ConstructAsync.
        /// </summary>
        private CommandLineArgs _cmdArgs;
        private IBotUsersStorage _botUsersStorage;

        /// <summary>
        /// Construct app components
        /// </summary>
        /// <param name="serviceLocator">Provides access to implementations of the required interfaces</param>
        public async void Construct(IServiceLocator serviceLocator)
        {
            // Статическая инициализация заполнения списка логинов для быстрого входа
            string hostPath = serviceLocator.Get< IClientConfigRootPathProvider>().ConfigPaths;
            IAuthorizator authorizator = serviceLocator.Get<IAuthorizator>();
            IGeneralConfigParamsReader generalConfigParamsReader = serviceLocator.Get<IGeneralConfigParamsReader>();
            // The quick-login repository is static, so it gets its authorizator and config reader
            // here, before any login screen can use it.
            CachedQuickLoginUserInfoRepository.SetDependencies(authorizator, generalConfigParamsReader);

            _archiveInfoService = serviceLocator.Get<ArchiveInfoService>();
            _frameDecodingService = serviceLocator.Get<IFrameDecodingService>();
            var disabledFeaturesInfo = serviceLocator.Get<DisabledFeaturesInfo>();
            var channelsSoundNotifier = serviceLocator.Get<IRulesSoundNotifier>();
            var outputMonitorsInformService = serviceLocator.Get<IOutputMonitorsInformService>();
            var lazyGlobalRenderService = serviceLocator.Get<IGlobalRenderService>();
            _actionSettingsControlFactory = serviceLocator.Get<IActionSettingsControlFactory>();
            _channelsConfigReader = serviceLocator.Get<IChannelsConfigReader>();
            IMultiServerConfigReader multiServerConfigReader = serviceLocator.Get<IMultiServerConfigReader>();
            _commonConfigReader = serviceLocator.Get<ICommonConfigReader>();
            _decodedVideoProviderCreator = serviceLocator.Get<IDecodedVideoProviderCreator>();
            _rtChannelsProvider = serviceLocator.Get<IRtChannelsProvider>();
            var channelToServerInfoProviderFactory = serviceLocator.Get<IChannelToServerInfoProviderFactory>();
            var cameraService = serviceLocator.Get<ICameraService>();
            // This provider comes from the decoded video creator, not from the locator, and is
            // used only by the video viewer singleton below.
            var channelServerProvider = _decodedVideoProviderCreator.CreateChannelServerProvider();
            IArchiveEventsReader archiveEventsReaderSdkImpl = serviceLocator.Get<IArchiveEventsReader>();
            _botServiceProvider = serviceLocator.Get<IBotServiceProvider>();
            _botUsersStorage = serviceLocator.Get<IBotUsersStorage>();
            // Must be set before InitializeMainWindow, which reads it for the application info
            // flag and passes it to the start window's ConstructAsync.
            _cmdArgs = CommandLineArgs.Create();

            // Диагностика
            _configuratorSelfDiagnostics = new ConfiguratorSelfDiagnostics();
            _issueRaiser = new IssueRaiser();
            // The same issue raiser is later handed to the start window view model, so issues
            // raised there reach the diagnostics subscribed here.
            _configuratorSelfDiagnostics.SubscribeToIssueUpdateChanged(_issueRaiser);
            _configuratorSelfDiagnostics.StartProcessingIssues();

            var historyPathProvider = new AuthHistoryPathProvider(hostPath);
            _authHistoryController = new AuthHistoryController(historyPathProvider);
            // History is read from a path under the client config root. The controller is then
            // shared by the start window VM, the authentication service and every view-model
            // factory.
            _authHistoryController.LoadServersHistory();
            _authHistoryController.InitializeEncryption();

            // Installs the process-wide video viewer parameters from the services just resolved.
            // The two null arguments are passed as they stand.
            VideoViewerInitParamsDependencyInjector.InitSingleton(new VideoViewerInitParamsDependencyInjector(
                _frameDecodingService
                , _channelsConfigReader
                , channelServerProvider
                , outputMonitorsInformService
                , channelsSoundNotifier
                , lazyGlobalRenderService
                , null
                , null
                , multiServerConfigReader
                , archiveEventsReaderSdkImpl
                , _rtChannelsProvider));

            // This static context is filled before the window exists, so pages created after a
            // login find these services already set.
            ConfiguratorGuiContext.ArchiveEventsReader = archiveEventsReaderSdkImpl;
            ConfiguratorGuiContext.FrameDecodingService = _frameDecodingService;
            ConfiguratorGuiContext.CommonConfigReader = _commonConfigReader;
            ConfiguratorGuiContext.RtChannelsProvider = _rtChannelsProvider;
            ConfiguratorGuiContext.CameraService = cameraService;
            ConfiguratorGuiContext.BotUsersStorage = _botUsersStorage;

            // One tool set instance is shared by the plug-in manager, the heatmap plans editor
            // holder and every view-model factory built on connection.
            _pluginClientToolSet = new PluginClientToolSet(
                channelToServerInfoProviderFactory.GetChannelToServerInfoProvider()
                , archiveEventsReaderSdkImpl
                , _commonConfigReader
                , _rtChannelsProvider
                , new ImageResizer());

            // The client's plug-ins reach the server through this tool set.
            PluginManager.Instance.ClientToolSet = _pluginClientToolSet;

            // Static holder fields are set here so the plans editor code can reach these services
            // without constructor injection.
            PlansEditorForHeatmapKostyl.PluginClientTool = _pluginClientToolSet;
            PlansEditorForHeatmapKostyl.ChannelsConfigReader = _channelsConfigReader;
            PlansEditorForHeatmapKostyl.DecodedVideoProviderCreator = _decodedVideoProviderCreator;
            PlansEditorForHeatmapKostyl.RtChannelsProvider = _rtChannelsProvider;

            // ReSharper disable once PossibleNullReferenceException
            SdkGui.SdkGuiFabric = serviceLocator.Get<ISdkGuiFabric>();

            ActionHostFactory.Initialize(_commonConfigReader);

            _windowPresenter = serviceLocator.Get<IWindowPresenter>();
            // Construct is async void, so its caller does not wait for this await, and exceptions
            // raised after the first await do not return to that caller.
            await InitializeMainWindow(disabledFeaturesInfo);
        }

        private async System.Threading.Tasks.Task InitializeMainWindow(DisabledFeaturesInfo disabledFeaturesInfo)
        {
            SetResourcesForApplication();
            // The flag is true only when the command line gives a non-empty server IP, a non-zero
            // port and a non-empty user name. For example, an IP and a user name with port 0 give
            // false.
            var applicationInfoProvider = new ApplicationInfoProvider(!string.IsNullOrEmpty(_cmdArgs?.ServerIp) && _cmdArgs.ServerPort != 0 && !string.IsNullOrEmpty(_cmdArgs.UserName));

            _mainWindow = new McStyledWindow
            {
                IsBlackoutEffectEnabled = true
            };

            // Сделать верхнюю границу синей
            BlueStyleSingleton.Instance.UseBlueHeader = true;
            SetTitleOnWidow();

            var mainPage = new MainMenu.ConfiguratorMain();
            _mainWindow.Content = mainPage;

            MaximizeWindow();

            var userInteractiveService = new UserInteractiveService();
            var serverAndStorageProblemsResolver = new ServerAndStorageProblemsResolver(userInteractiveService);
            var authentificationGetter = new AuthentificationGetter();
            var serverConnector = new ServerConnector();
            var asyncServerConnector = new AsyncServerConnector(serverConnector);
            // One authentication service is created per window setup, and the lambda below reuses
            // it for every editor built after a connection.
            var authenticationService = new AuthenticationService(_authHistoryController, _configuratorSelfDiagnostics);
            var waitDialogStyleController = new WaitDialogWithoutAction();

            _mainWindowVm = new ConfiguratorStartWindowVm(
                serverAndStorageProblemsResolver,
                userInteractiveService,
                disabledFeaturesInfo,
                authentificationGetter,
                asyncServerConnector,
                serverConnector,
                _issueRaiser,
                _authHistoryController,
                waitDialogStyleController);

            // The lambda captures the objects built here, so every successful connection,
            // including a reconnect, reuses the same main page, interaction service,
            // authentication service and info provider.
            _mainWindowVm.ConnectWasSuccess += (startedConnectionParams) =>
                OnConnectWasSuccess(
                    disabledFeaturesInfo
                    , startedConnectionParams
                    , applicationInfoProvider
                    , mainPage
                    , userInteractiveService
                    , authenticationService);

            // Becoming active shows the window, or keeps it shown if already visible; becoming
            // inactive takes the hide path.
            _mainWindowVm.IsActiveChanged += (isVisible) =>
            {
                if (isVisible)
                {
                    _mainWindow.Show();
                    _mainWindow.ShowInTaskbar = true;
                }
                else
                {
                    _mainWindow.Hide();
                    _mainWindow.ShowInTaskbar = false;
                    CloseChildWindows();
                }
            };

            // Hooked before NeedClose, so the Close call that NeedClose makes also goes through
            // OnClosing and its editor check.
            _mainWindow.Closing += OnClosing;

            _mainWindowVm.NeedClose += () =>
            {
                _mainWindow.Close();
            };

            _mainWindow.DataContext = _mainWindowVm;

            // The window is shown before ConstructAsync so the start page is visible while the VM
            // runs its asynchronous start-up.
            _mainWindow.Show();

            await _mainWindowVm.ConstructAsync(_cmdArgs);
        }

        /// <summary>
        /// Overwrites application-wide resource keys with the blue theme brushes and the checkbox
        /// style. Any earlier value under the same key is replaced for the whole application.
        /// </summary>
        private static void SetResourcesForApplication()
        {
            // Write values for buttons
            Application.Current.Resources["ButtonBackground"] = StyleDictionary.BlueBrush;
            Application.Current.Resources["ButtonForeground"] = new SolidColorBrush(Colors.White);
            Application.Current.Resources["ButtonBorderBrush"] = StyleDictionary.BlueBrush;
            Application.Current.Resources["ButtonOverBackground"] = StyleDictionary.BlueBrushForMouseOver;
            Application.Current.Resources["ButtonPressedBackground"] = StyleDictionary.DarkBlueBrush;
            Application.Current.Resources["TooltipBackground"] = StyleDictionary.LightBlueBrush;
            Application.Current.Resources["TitleForeground"] = StyleDictionary.BlueBrush;
            Application.Current.Resources["CheckBoxForLogin"] = StyleDictionary.CheckBoxStyleForConfigurator;

            Application.Current.Resources["ButtonCancelBackground"] = new SolidColorBrush(Colors.White);
            Application.Current.Resources["ButtonCancelForeground"] = StyleDictionary.BlueBrush;
            Application.Current.Resources["ButtonCancelBorderBrush"] = StyleDictionary.BlueBrush;
            Application.Current.Resources["ButtonCancelOverBackground"] = StyleDictionary.MainGrayBackgroundBrush;
        }

        /// <summary>
        /// Decides whether the main window may close. Before any editor exists, or during a smoke
        /// test, the window closes normally. Otherwise the close is cancelled and the application
        /// shuts down only when the editor reports it can be closed.
        /// </summary>
        private async void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_editorVm == null)
            {
                return;
            }

            if (_cmdArgs.IsSmokeTest)
            {
                return;
            }

            // Set before the await because WPF reads e.Cancel when the handler returns at its
            // first await. The close is therefore always cancelled here, and exit happens only
            // through Shutdown.
            e.Cancel = true;

            //в зависимости от того, можно ли выходить из окна конфига, надо выйти или отменить выход.
            bool canBe = await _editorVm.CanBeClosed();
            // When the editor refuses, the window stays open as it is.
            if (canBe)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Handles a successful login. It applies the received config, builds the server info,
        /// bindings and current user, replaces the editor view model, and shows the editor page on
        /// the shared main page.
        /// </summary>
        private void OnConnectWasSuccess(
            DisabledFeaturesInfo disabledFeaturesInfo
            , StartedConnectionParams startedConnectionParams
            , ApplicationInfoProvider applicationInfoProvider
            , MainMenu.ConfiguratorMain mainPage
            , UserInteractiveService userInteractiveService
            , AuthenticationService authenticationService)
        {
            var config = startedConnectionParams.Config;
            var storageId = startedConnectionParams.StorageId;
            // The channel definitions are updated first, before the config reaches the common
            // config reader and the view models.
            ConfigUpdater.UpdateConfig(config.ChannelsConfig.SecChannels);

            // Only a ConfiguratorCommonConfigReader receives the new config. With any other reader
            // type the cast gives null, SetCommonConfig is skipped and the factory receives null.
            var configuratorCommonConfigReader = _commonConfigReader as MainMenu.ConfiguratorCommonConfigReader;
            // ReSharper disable once PossibleNullReferenceException
            configuratorCommonConfigReader?.SetCommonConfig(config);

            Guid serverId = startedConnectionParams.ServerId;
            var credentials = startedConnectionParams.Credentials;
            var commonConfigCopyHolder = startedConnectionParams.CommonConfigCopyHolder;

            CachedQuickLoginUserInfoRepository.SetQuickLoginUserInfo(credentials);

            var bindings = new ConfigChannelBindings(ConstructionHelper.CreateNewInstance<Dictionary<Guid, ChannelBindings>>(config.ChannelsBindings));
            // The ids keep the order of the config's channel list.
            var cameraIdList = config.ChannelsConfig.SecChannels.Select(a => a.Id).ToList();
            var configuratorServerInfo = new ConfiguratorServerInfo(serverId, credentials, bindings, cameraIdList);
            var advancedConfigProvider = new AdvancedConfigProvider(credentials.ServerIp, credentials.AuthInfo);

            var pluginSettings = new PluginSettings(config);
            // A server id of Guid.Empty marks a restored server. That choice picks the current
            // user below and is passed to both the factory and the editor.
            bool isRestoredServer = startedConnectionParams.ServerId == Guid.Empty;

            // The previous editor, if there is one, is disposed before the new one is built. On
            // the first connection _editorVm is null and nothing happens.
            _editorVm?.Dispose();

            // Forces a full collection, waits for pending finalizers, then collects again so
            // objects released by those finalizers are also reclaimed before the new editor is
            // built.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // For a restored server the first user in the config is taken, and First throws if the
            // list is empty. Otherwise the user is looked up by the login's auth info.
            User currentUser = isRestoredServer ? config.Users.First() : config.FindUserByAuthInfo(credentials.AuthInfo);
            var channelServerProvider = new ChannelServerProvider(config, currentUser);

            // The factory receives its own new WaitDialogWithoutAction, separate from the one
            // given to the start window VM.
            var viewModelsFactory = new ViewModelsFactory(
                config
                , _mainWindowVm.ChannelsTestingStatusStorage
                , new AllDevicesInfo()
                , (IServerForChannelResolver)_channelsConfigReader
                , new AnalystMapProvider()
                , configuratorCommonConfigReader
                , pluginSettings
                , channelServerProvider
                , _windowPresenter
                , isRestoredServer
                , _rtChannelsProvider
                , _frameDecodingService
                , disabledFeaturesInfo
                , userInteractiveService
                , configuratorServerInfo
                , _channelsConfigReader
                , _botServiceProvider
                , _botUsersStorage
                , _mainWindowVm
                , _authHistoryController
                , authenticationService
                , storageId
                , _decodedVideoProviderCreator
                , _pluginClientToolSet
                , _actionSettingsControlFactory
                , currentUser
                , advancedConfigProvider
                , commonConfigCopyHolder
                , applicationInfoProvider
                , new WaitDialogWithoutAction());

            // В конструкторе она инициализируется разными сервисами и издателями.
            _editorVm = new CommonConfigEditorVm(
                configuratorServerInfo
                , disabledFeaturesInfo
                , userInteractiveService
                , _mainWindowVm
                , commonConfigCopyHolder
                , _windowPresenter
                , advancedConfigProvider
                , new SilentNetworkPointEditor(CameraServiceFactory.GetInstance())
                , isRestoredServer
                , new ServerSettingsModifier()
                , viewModelsFactory
                , new AnalystMapProvider());

            // Change detection is started with the config just received, after the editor exists
            // and before its page is shown.
            _editorVm.StartSettingsChangeDetector(config);

            ((IConfiguratorMain)mainPage).ShowCommonConfigEditorPage(config, credentials, serverId, _editorVm);

            // Runs on every successful connection, whether or not a smoke test is active.
            MarkAndStopSmokeTest(config);
        }

        /// <summary>
        /// Sets ConfigNotNull only when a config was received, always sets Connected, and then
        /// stops the smoke test.
        /// </summary>
        private static void MarkAndStopSmokeTest(CommonConfig cmnConfig)
        {
            if (cmnConfig != null)
            {
                SmokeMessageBlockDetector.SetFlag(SmokeMessageBlockFlags.Configurator.ConfigNotNull);
            }

            SmokeMessageBlockDetector.SetFlag(SmokeMessageBlockFlags.Configurator.Connected);
            SmokeMessageBlockDetector.StopSmokeTest();
        }

        /// <summary>
        /// Closes every window owned by the main window when it is hidden.
        /// </summary>
        private void CloseChildWindows()
        {
            try
            {
                // Чтобы корректно закрыть дочерние окна, например для редактирования многоэкранного режима
                foreach (Window childWin in _mainWindow.OwnedWindows)
                {
                    childWin.Close();
                }
            }
            catch (Exception e)
            {
                // A failure is logged and not rethrown, so hiding the main window still completes.
                Log.Error(e, "An error occurred while trying to close all child windows");
            }
        }

        private void MaximizeWindow()
        {
            // Set to Manual first because any other SizeToContent value makes WPF size the window
            // to its content instead of keeping it maximized.
            _mainWindow.SizeToContent = SizeToContent.Manual;
            _mainWindow.WindowState = WindowState.Maximized;
            _mainWindow.ResizeMode = ResizeMode.CanResizeWithGrip;

            // Надо явно указывать в коде минимальные размеры окна, иначе при сворачивании банера под свое окно
            // размеры окна вычисляются неправильно и пропадают кнопки управления окном в углу (закрыть, свернуть)
            _mainWindow.MinHeight = 728;
            _mainWindow.MinWidth = 960;
        }

        /// <summary>
        /// Run app components
        /// </summary>
        /// <param name="appTerminator">Click to invoke application termination</param>
        public void Run(IAppTerminator appTerminator)
        { 
            try
            {
                var requestCreator = new Gardalor.ConfigProviding.Requests.Server.ArchiveInfo.ClientAppArchiveInfoRequestCreator();
                // A new Guid is generated on each call. GetCommonConfig is passed as a delegate,
                // so the service reads whatever config the reader holds at each use rather than a
                // snapshot.
                _archiveInfoService.Start(Guid.NewGuid(), _commonConfigReader.GetCommonConfig, requestCreator);
            }
            catch (Exception e)
            {
                // Start failures are logged and swallowed, so the app keeps running without the
                // archive info service.
                Log.Error(e, "Error when starting archive info service");
            }
        }

        /// <summary>
        /// Release app components
        /// </summary>
        public void Release()
        {
            // Only the diagnostics are null-checked. The window and the decoded video creator are
            // dereferenced directly, so Release expects Construct to have run.
            _configuratorSelfDiagnostics?.Dispose();
            _mainWindow.Close();
            _decodedVideoProviderCreator.Dispose();
        }

        private void SetTitleOnWidow()
        {
            string programName = Localization.Strings.Configurator.ConfiguratorMain.ProgramName;
            string class2Prefix = ProgramInfoProvider.ProgramInfo.Class2Prefix;
            string programVersion = ProgramInfoProvider.ProgramInfo.Release;
            // With prefix P, name N and version V the title is "P N V". With an empty or null
            // prefix it is "N V".
            _mainWindow.Title = !string.IsNullOrEmpty(class2Prefix) ? $"{class2Prefix} {programName} {programVersion}" : $"{programName} {programVersion}";
        }
    }
}
