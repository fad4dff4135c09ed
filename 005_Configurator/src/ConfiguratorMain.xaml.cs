/*
 * Hosts the configurator's main window and its connection flow to a server. The constructor
 * validates and publishes shared services as static properties, then either connects straight from
 * command-line credentials or opens the login view. TryConnectToServer checks server state,
 * license, product and protocol versions and loads the full configuration. ConnectionStart then
 * checks the user, storage and rights. ShowCommonConfigEditorPage finally swaps the window content
 * for the config editor. Failures route back to ShowConnectToServerView, or close the window when
 * started from the command line, so every path ends in the editor, the login loop or Close.
 */
using Gardalor;
using Gardalor.Action_;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.DecodedVideo;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Configurator.ConnectToServer;
using Gardalor.SelfDiagnostics.Handler;
using Gardalor.SelfDiagnostics.Issues;
using Configurator.ConfigStorage;
using Configurator.LicenseInstall;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using UserType = Gardalor.UserType;
using CommonStrings = Localization.Strings.Common;
using ConfigStorageStrings = Localization.Strings.Configurator.ConfigStorage;
using ConfigStorageErrors = Localization.Strings.ConfigStorage.Errors;
using ConfiguratorMainStrings = Localization.Strings.Configurator.ConfiguratorMain;
using ConfiguratorStartPageStrings = Localization.Strings.Configurator.ConfiguratorStartPage;
using LicenseInstallWindowStrings = Localization.Strings.Configurator.LicenseInstallWindow;
using ServerSettingsEditorStrings = Localization.Strings.Configurator.ServerSettingsEditor;
using StatusWindowStrings = Localization.Strings.DordeTec.StatusWindow;
using AutoUpdateStrings = Localization.Strings.GUI.AutoUpdate;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for ConfiguratorMain.xaml
    /// </summary>
    public partial class ConfiguratorMain : Window, IWpfWindow, IMcLoggable, IConfiguratorSwitch
    {
        /// <summary>
        /// Folder last used to open a config file; it starts at My Documents and
        /// KostylFillCommonConfig updates it to the directory of the chosen file.
        /// </summary>
        public static string InitialPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        /// <summary>
        /// These statics are assigned by the constructor, and the last constructed window wins.
        /// Other configurator code reads them without holding a reference to this window.
        /// </summary>
        internal static FrameDecodingService FrameDecodingService { get; private set; }
        internal static DecodedVideoProvider DecodedVideoProvider { get; private set; }
        internal static DisabledFeaturesInfo DisabledFeaturesInfo { get; private set; }
        internal static ActionSettingsGuiControlProvider ActionSettingsGuiControlProvider { get; private set; }
        internal static IConfiguratorBehaviour ConfiguratorBehaviour { get; private set; }
        internal static IRtChannelsProvider RtChannelsProvider { get; private set; }
        internal static IChannelsConfigReader ChannelsConfigReader { get; private set; }
        internal static IMultiServerConfigReader MultiServerConfigReader { get; private set; }
        internal static IPluginClientToolSet PluginClientToolSet { get; private set; }

        /// <summary>
        /// This is the only shared static here with a public setter; nothing in this class assigns
        /// it.
        /// </summary>
        internal static ServerRevIdChecker RevisionIdChecker { get; set; }

        /// <summary>
        /// When true, Window_Closing lets the window close even if its content reports it cannot be
        /// closed yet.
        /// </summary>
        public bool SkipAskingBeforeClosing { get; set; }

        /// <summary>The device type of the ONVIF cameras (the device registry's).</summary>
        internal static readonly Guid Onvif_dev_type_id = DeviceHelper.OnvifDeviceGuid;

        public static bool IsFullVersion = true;
        public static bool IsClientVersion = true;

        /// <summary>
        /// Raised by TryConnectToServer when the server is unreachable. The constructor wires it to
        /// an IssueRaiser that feeds the self-diagnostics.
        /// </summary>
        public event Action<Gardalor.GUI.SelfDiagnostics.ClientIssue> IssueHasBeenDetected;
        public event Action<Gardalor.GUI.SelfDiagnostics.ClientIssue> IssueHasBeenResolvedItself;

        /// <summary>
        /// Set by the constructor when valid connection arguments came from the command line. In
        /// that case the first ConnectionStart closes the window on failure instead of reopening
        /// the login.
        /// </summary>
        public bool IsRunFromStandalone { get; set; }

        public static IMcLogger Logger { get; } = LogManager.GetLogger("Configurator");
        public CommonConfig CommonConfig => _commonConfig;
        /// <summary>
        /// Kept so Window_Closed can dispose the creator that produced DecodedVideoProvider.
        /// </summary>
        private readonly DecodedVideoProviderCreator _decodedVideoProviderCreator;
        /// <summary>
        /// Replaced on every ConnectionStart and ShowCommonConfigEditorPage. StorageIsLostView and
        /// StorageLicenceLost receive whichever provider is current at that moment.
        /// </summary>
        private Common.AdvancedConfigProvider _connectedConfigProvider;
        /// <summary>
        /// The configuration being edited. TryConnectToServer, ConnectionStart,
        /// KostylFillCommonConfig and the restart path all write it, and null means no
        /// configuration is loaded yet.
        /// </summary>
        private CommonConfig _commonConfig;

        public static ConfiguratorMain GetConfiguratorMain => _configuratorMain;
        /// <summary>
        /// Set to the newest instance in the constructor, so GetConfiguratorMain returns the last
        /// window built.
        /// </summary>
        private static ConfiguratorMain _configuratorMain;

        private readonly ConfiguratorSelfDiagnostics _selfDiagnostics;
        /// <summary>
        /// Built when the field is initialised, from the client config root paths. The constructor
        /// then loads the server history before initialising encryption, and both the login and
        /// storage dialogs share this instance.
        /// </summary>
        private readonly AuthHistoryController _authHistoryController = new AuthHistoryController(new AuthHistoryPathProvider(new ClientConfigRootPathProvider().ConfigPaths));

        /// <summary>
        /// Result flag of the last TryConnectToServer call. TryAuthorize returns it after the wait
        /// dialog finishes, because the dialog's lambda cannot return it directly.
        /// </summary>
        private bool _successCheckAuthorize;
        /// <summary>
        /// Set only when TryConnectToServer accepts the server. ConnectionStart treats Guid.Empty
        /// as "no server identified" and goes back to the login.
        /// </summary>
        private Guid _serverId;

        /// <summary>
        /// Returns a delegate that reads the field on each call, so callers see later reassignments
        /// of the configuration rather than a snapshot.
        /// </summary>
        public Func<CommonConfig> GetCommonConfig()
        {
            return () => _commonConfig;
        }

        public ConfiguratorServerInfo ConfiguratorServerInfo { get; private set; }

        public IMcLogger LoggerInstance => Logger;

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException before
        /// any static or diagnostics state changes.
        /// </summary>
        public ConfiguratorMain(
            FrameDecodingService frameDecodingService,
            DisabledFeaturesInfo disabledFeaturesInfo,
            IConfiguratorBehaviour configuratorBehaviour,
            IGlobalRenderService videoRenderParams,
            DecodedVideoProviderCreator decodedVideoProviderCreator,
            IActionSettingsControlFactory actionSettingsControlFactory,
            IChannelsConfigReader channelsConfigReader,
            IMultiServerConfigReader multiServerConfigReader,
            IRtChannelsProvider rtChannelsProvider,
            IPluginClientToolSet pluginClientToolSet)
        {
            if (frameDecodingService == null)
            {
                throw new ArgumentNullException(nameof(frameDecodingService));
            }
            if (disabledFeaturesInfo == null)
            {
                throw new ArgumentNullException(nameof(disabledFeaturesInfo));
            }
            if (configuratorBehaviour == null)
            {
                throw new ArgumentNullException(nameof(configuratorBehaviour));
            }
            if (videoRenderParams == null)
            {
                throw new ArgumentNullException(nameof(videoRenderParams));
            }
            if (decodedVideoProviderCreator == null)
            {
                throw new ArgumentNullException(nameof(decodedVideoProviderCreator));
            }
            if (actionSettingsControlFactory == null)
            {
                throw new ArgumentNullException(nameof(actionSettingsControlFactory));
            }
            if (channelsConfigReader == null)
            {
                throw new ArgumentNullException(nameof(channelsConfigReader));
            }
            if (multiServerConfigReader == null)
            {
                throw new ArgumentNullException(nameof(multiServerConfigReader));
            }
            if (rtChannelsProvider == null)
            {
                throw new ArgumentNullException(nameof(rtChannelsProvider));
            }
            if (pluginClientToolSet == null)
            {
                throw new ArgumentNullException(nameof(pluginClientToolSet));
            }
            _decodedVideoProviderCreator = decodedVideoProviderCreator;

            // Self-diagnostics must be initialised before the window registers for issue checks.
            // The IssueRaiser is subscribed to issue updates and also receives
            // IssueHasBeenDetected.
            _selfDiagnostics = new ConfiguratorSelfDiagnostics();
            _selfDiagnostics.Initialize();
            _selfDiagnostics.RegisterSelfForIssueQueueCheck<ConfiguratorMain>(this);
            var issueRaiser = new Gardalor.GUI.SelfDiagnostics.IssueRaiser();
            _selfDiagnostics.SubscribeToIssueUpdateChanged(issueRaiser);
            IssueHasBeenDetected += issueRaiser.RaiseIssue;
            _authHistoryController.LoadServersHistory();
            _authHistoryController.InitializeEncryption();

            RtChannelsProvider = rtChannelsProvider;
            DisabledFeaturesInfo = disabledFeaturesInfo;
            FrameDecodingService = frameDecodingService;
            // The decoded video provider is created once here. The creator that made it is kept
            // for disposal when the window closes.
            DecodedVideoProvider = decodedVideoProviderCreator.Create();
            ConfiguratorBehaviour = configuratorBehaviour;
            ChannelsConfigReader = channelsConfigReader;
            MultiServerConfigReader = multiServerConfigReader;
            PluginClientToolSet = pluginClientToolSet;
            ActionSettingsGuiControlProvider = new ActionSettingsGuiControlProvider(actionSettingsControlFactory);
            InitializeComponent();
            FreezesMonitor.Start(FreezesMonitorStartType.StartConfigurator);
            // Placeholder server info with an empty id and blank credentials, so code that reads
            // ConfiguratorServerInfo before a connection still gets an object.
            this.ConfiguratorServerInfo = new ConfiguratorServerInfo(Guid.Empty, new Credentials());
            _configuratorMain = this;
            // Trim removes the outer spaces when the first or last part of the title is blank.
            Title = $"{ProgramInfoProvider.ProgramInfo.Class2Prefix} {ConfiguratorMainStrings.ProgramName} {ProgramInfoProvider.ProgramInfo.Release}".Trim();

            // The window stays hidden while connecting; ShowCommonConfigEditorPage shows it only
            // once the editor is in place.
            Hide();
            var parsedArgs = CommandLineArgs.Create();
            // All three of a non-empty IP, a non-zero port and a non-empty user name are needed.
            // With port 0, for example, the login view opens instead.
            if (!string.IsNullOrEmpty(parsedArgs?.ServerIp) && parsedArgs.ServerPort != 0 && !string.IsNullOrEmpty(parsedArgs.UserName))
            {
                var credentials =
                    new Credentials(parsedArgs.ServerIp, parsedArgs.ServerPort, parsedArgs.UserName, parsedArgs.PasswordHash, parsedArgs.UserType);
                IsRunFromStandalone = true;
                // The config comes from TryConnectToServer first. ConnectionStart is then called
                // with reconnectIfFail false, so a failed standalone start closes the window
                // rather than offering a login.
                _commonConfig = TryConnectToServer(credentials);
                ConnectionStart(credentials, false);
                return;
            }
            if (_commonConfig == null)
            {
                ShowConnectToServerView();
            }
        }

        /// <summary>
        /// Sends a command and turns each known server exception type into a user message. The
        /// request's exception is stored in exc before being rethrown, so the caller still gets it
        /// back after the message. If SendRequest itself throws, exc stays null and null is
        /// returned.
        /// </summary>
        public static Exception ExecSrvCmd(ServerRequest commandObj)
        {
            Exception exc = null;
            try
            {
                exc = RequestSender.SendRequest(commandObj);
                if (exc != null)
                {
                    throw exc;
                }
            }
            catch (ServerLicenseException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgIncorrectLicense);
            }
            catch (ServerNotConfiguredException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgNotConfigured);
            }
            catch (ServerNotAuthentificatedException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgWrongAuthentificate);
            }
            catch (ServerAccessDeniedException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgNotAuthorizated);
            }
            catch (ServerRequestErrorException ex)
            {
                GUIcommon.ShowInfo(null, ex.Message);
            }
            catch (ServerConnectionException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgServerUnavailable);
            }
            catch (ServerArchiveFilesCorrupted)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgArchiveFilesCorrupted);
            }
            catch (ServerIncorrectConfigException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgIncorrectConfig);
            }
            catch (Exception ex)
            {
                // Any other exception is logged and reported to the user as the server being
                // unavailable.
                LogManager.LogError(ex, "");
                GUIcommon.ShowInfo(null, CommonStrings.MsgServerUnavailable);
            }
            return exc;
        }

        /// <summary>
        /// Same message mapping as ExecSrvCmd, but for requests with a reply. Any failure shows a
        /// message and yields null, so callers must treat null as "no answer".
        /// </summary>
        public static object ReceiveObj(ServerRequest requestObj)
        {
            object result = null;
            try
            {
                result = RequestSender.SendServerRequest(requestObj);
            }
            catch (ServerLicenseException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgIncorrectLicense);
            }
            catch (ServerNotConfiguredException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgNotConfigured);
            }
            catch (ServerNotAuthentificatedException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgWrongAuthentificate);
            }
            catch (ServerAccessDeniedException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgNotAuthorizated);
            }
            catch (ServerRequestErrorException ex)
            {
                GUIcommon.ShowInfo(null, ex.Message);
            }
            catch (ServerConnectionException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgServerUnavailable);
            }
            catch (ServerArchiveFilesCorrupted)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgArchiveFilesCorrupted);
            }
            catch (ServerIncorrectConfigException)
            {
                GUIcommon.ShowInfo(null, CommonStrings.MsgIncorrectConfig);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "");
                GUIcommon.ShowInfo(null, CommonStrings.MsgServerUnavailable);
            }
            return result;
        }

        /// <summary>The newer windows' way back to the start (IConfiguratorSwitch): the older shell connects again with the login.</summary>
        public Task ReConnectAsync(IUserCredentials credentials, bool needLogin)
        {
            // The cast requires a Credentials instance and throws InvalidCastException for any
            // other IUserCredentials; the returned task is already complete.
            TryRestart((Credentials)credentials);
            return Task.CompletedTask;
        }

        /// <summary>The login history, and the login over it with the self-diagnostics, that the newer windows take.</summary>
        internal AuthHistoryController AuthHistoryController => _authHistoryController;

        /// <summary>
        /// Each call builds a fresh service over the shared history controller and diagnostics, as
        /// ShowConnectToServerView does.
        /// </summary>
        internal AuthenticationService CreateAuthenticationService() => new AuthenticationService(_authHistoryController, _selfDiagnostics);

        /// <summary>
        /// Stops the server list refresh before reconnecting. If no configuration can be fetched
        /// the window closes after a message; otherwise the normal ConnectionStart flow runs with
        /// login retry enabled.
        /// </summary>
        public void TryRestart(Credentials credentials)
        {
            ServersConfigEditor.GetServersConfigEditor?.StopServersUpdating();
            _commonConfig = TryConnectToServer(credentials);
            if (_commonConfig == null)
            {
                GUIcommon.ShowInfo(this, ConfigStorageErrors.ErrorGetServerInfo, credentials.GetServerUrl());
                Close();
                return;
            }
            ConnectionStart(credentials);
        }

        /// <summary>
        /// Matches one fixed combination of server URL, user name and user type. TryAuthorize and
        /// ConnectionStart use it to skip the server entirely.
        /// </summary>
        private bool IsInternalKostylUser(Credentials credentials)
        {
            return 
                credentials.GetServerUrl() == "http://demo.vendor.example:8080" &&
                credentials.AuthInfo.UserName == "empty" &&
                credentials.AuthInfo.UserType == UserType.Standart;
        }

        /// <summary>
        /// For the IsInternalKostylUser credentials, fills the config locally and reports success.
        /// Otherwise it runs TryConnectToServer inside a wait dialog and returns the
        /// _successCheckAuthorize flag that call left behind.
        /// </summary>
        public bool TryAuthorize(Credentials credentials)
        {
            if (IsInternalKostylUser(credentials))
            {
                KostylFillCommonConfig();
                return true;
            }

            new WaitDialog(this, ConfiguratorMainStrings.ConnectingToServer, host =>
            {
                _commonConfig = TryConnectToServer(credentials);
                return null;

            }).Run();
            return _successCheckAuthorize;
        }

        /// <summary>
        /// Runs after credentials are accepted. It probes authentication, checks storage, loads the
        /// config if still missing, checks the user's rights and opens the editor. Every failure
        /// returns to the login when reconnectIfFail is true, or closes the window otherwise.
        /// </summary>
        public void ConnectionStart(Credentials credentials, bool reconnectIfFail = true)
        {
            Hide();
            ConfiguratorServerInfo.credentials = credentials;
            if (IsInternalKostylUser(credentials))
            {
                // This branch opens the editor in fake-connect mode over the locally filled
                // config, with no provider or server checks.
                ShowCommonConfigEditorPage(_commonConfig, true);
                return;
            }
            try
            {
                var serverUrl = credentials.GetServerUrl();
                // The provider gets 120000 (2 * 60 * 1000) as its third argument, four times the
                // 30000 used elsewhere in this class.
                _connectedConfigProvider = new Common.AdvancedConfigProvider(serverUrl, credentials.AuthInfo, 2 * 60 * 1000);
                // Rebuilt with the id from the last TryConnectToServer while keeping the edition
                // already stored on the previous ConfiguratorServerInfo.
                ConfiguratorServerInfo = new ConfiguratorServerInfo(_serverId, credentials, ConfiguratorServerInfo.CallevelGorizontEdition);
                // An empty id means TryConnectToServer never accepted this server, so the user is
                // sent back to the login.
                if (_serverId == Guid.Empty)
                {
                    ShowConnectToServerView();
                    return;
                }
                // Storage status is read before the authentication probe and used afterwards to
                // decide whether StorageIsLostView must run.
                var storageStatus = ConfiguratorStorageHelper.GetStorageStatus(this, _connectedConfigProvider);
                var awd =
                    new WaitDialog(this, ConfiguratorMainStrings.ConnectingToServer, host =>
                    {
                        try
                        {
                            // Called only to test the credentials; the result is discarded. An
                            // auth failure is returned as the dialog's Result instead of being
                            // thrown, so it can be checked after Run.
                            _connectedConfigProvider.GetSingleUserConfig();
                            return null;
                        }
                        catch (ConfigProviderAuthException e)
                        {
                            return e;
                        }
                    });
                awd.Run();
                if (awd.Result is ConfigProviderAuthException)
                {
                    GUIcommon.ShowInfo(this, StatusWindowStrings.WrongUserOrPassword);
                    if (reconnectIfFail)
                    {
                        ShowConnectToServerView();
                    }
                    else
                    {
                        Close();
                    }
                    return;
                }
                // With inactive storage, the flow continues only if StorageIsLostView reports a
                // successful connection.
                if (!storageStatus.IsActive && !ShowStorageIsLostVew(credentials, storageStatus))
                {
                    if (reconnectIfFail)
                    {
                        ShowConnectToServerView();
                    }
                    else
                    {
                        Close();
                    }
                    return;
                }
                // Reached with a null config when TryConnectToServer hit a
                // ConfigProviderException, which counts as authorized but loads nothing; the full
                // config is fetched here instead.
                if (_commonConfig == null)
                {
                    WaitDialogWithTryCatchCustom(a =>
                    {
                        _commonConfig = _connectedConfigProvider.GetFullConfig();
                        return null;
                    }, () => { }, this, credentials, storageStatus);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ConfiguratorMain.ConnectionStart");
                GUIcommon.ShowInfo(this, ConfigStorageErrors.GetConfigIsNull);
            }
            // Covers both an exception above and a fetch that still produced nothing.
            if (_commonConfig == null)
            {
                if (reconnectIfFail)
                {
                    ShowConnectToServerView();
                }
                else
                {
                    Close();
                }
                return;
            }
            // The loaded config decides the user's rights. The user is rejected if not found or if
            // their group cannot configure. Because && binds tighter than ||, the third test
            // rejects the super user only when the config's SuperUser is empty.
            var configReader = new MainMenu.ConfiguratorCommonConfigReader();
            configReader.SetCommonConfig(_commonConfig);
            var authorizator = new Authorizator(configReader);
            var authUser = authorizator.TryGetAuthenticatedUser(credentials.AuthInfo);
            if (authUser == null || !authUser.Group.CanConfigure ||
                authorizator.AuthenticateSuperUser(credentials.AuthInfo) && string.IsNullOrEmpty(_commonConfig.SuperUser))
            {
                GUIcommon.ShowInfo(this, ConfiguratorMainStrings.UserHasNoRights);
                // A rejected user gets no editor; only plan image cleanup for this config runs,
                // and the window stays hidden.
                RemovePlans(_commonConfig);
            }
            else
            {
                LogManager.GetLogger("MultiServerActions").LogInfo($"подключились к {ConfiguratorServerInfo.credentials.GetServerUrl()}, userName: {ConfiguratorServerInfo.credentials.AuthInfo.UserName}");
                ShowCommonConfigEditorPage(_commonConfig, false);
            }
        }

        /// <summary>
        /// Runs the action in a wait dialog and calls actionIfSucess only when Run does not throw.
        /// A licence failure opens StorageLicenceLost, and MeaninglessException is swallowed
        /// without any message.
        /// </summary>
        public void WaitDialogWithTryCatchCustom(WaitDialogAction action, Action actionIfSucess, FrameworkElement window, Credentials credentials, StorageStatus storageStatus)
        {
            try
            {
                new WaitDialog(window, ConfiguratorMainStrings.ConnectingToServer, action).Run();
                actionIfSucess();
            }
            catch (ConfigProviderLicenceException)
            {
                var sll = new StorageLicenceLost(_connectedConfigProvider, credentials, storageStatus, _authHistoryController, new Common.UserInteractiveService());
                sll.ShowDialog();
            }
            catch (ConfigProviderException ex)
            {
                GUIcommon.ShowInfo(window, ex.Message);
            }
            catch (ConfigStorage.MeaninglessException) { }
            catch (Exception ex)
            {
                GUIcommon.ShowInfo(window, ex.Message);
            }
        }

        /// <summary>
        /// Gets server info, then checks blocked and unlicensed states, product type, protocol and
        /// configuration protocol versions, and finally loads the full config with 30000 as the
        /// provider's third argument. It returns null on every rejection and sets
        /// _successCheckAuthorize true only when a config loads or a ConfigProviderException
        /// occurs.
        /// </summary>
        public CommonConfig TryConnectToServer(Credentials credentials)
        {
            // Reset first, so any early return leaves the flag false for TryAuthorize.
            _successCheckAuthorize = false;
            string connectedServerCallevelGorizontProtocolVersion = null;
            string connectedServerCallevelGorizontProductType = null;
            ServerInfoEx serverInfo = null;
            GUIcommon.InvokeIfRequired(() =>
            {
                ConfigStorage.ConfiguratorStorageHelper.WaitDialogWithTryCatch(a =>
                {
                    try
                    {
                        // The out values for protocol version and product type are captured by the
                        // closure and used after the dialog for the product comparison.
                        serverInfo = new ServerConnector().TryGetServerInfo(credentials, out connectedServerCallevelGorizontProtocolVersion, out connectedServerCallevelGorizontProductType);
                    }
                    catch (Exception ex)
                    {
                        // Only an exact ServerConnectionException counts as unreachable and raises
                        // a diagnostics issue; other errors just show their message. Either way
                        // serverInfo stays null.
                        if (ex.GetType() == typeof(ServerConnectionException))
                        {
                            IssueHasBeenDetected?.Invoke(new Gardalor.GUI.SelfDiagnostics.ClientIssue(credentials.GetServerUrl(), CommonStrings.MsgServerUnavailable));
                            GUIcommon.ShowInfo(this, CommonStrings.MsgServerUnavailable);
                        }
                        else
                        {
                            GUIcommon.ShowInfo(this, ex.Message);
                        }
                        return null;
                    }
                    return null;
                }, () => { }, this);
            });
            if (serverInfo == null)
            {
                return null;
            }
            // For a blocked server, shows the unblock window, owned by this window when visible
            // and centred on screen otherwise. The login then reopens with the same server, and
            // this call returns null only after that nested login flow ends.
            if (serverInfo.ServerState == ServerStates.Blocked)
            {
                GUIcommon.InvokeIfRequired(() =>
                {
                    var unblockServerWindow = new UnblockServerWindow
                    {
                        Title = Title
                    };
                    if (IsVisible)
                    {
                        unblockServerWindow.Owner = this;
                    }
                    else
                    {
                        unblockServerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    unblockServerWindow.UnblockButtonClicked += OnUnblockServerRequest;
                    unblockServerWindow.ShowDialog();
                });
                ShowConnectToServerView(credentials);
                return null;
            }
            // Without a license, the user is offered the license installer only when a probe
            // request with these credentials succeeds, and the login then reopens.
            if (serverInfo.ServerState == ServerStates.NoLicense)
            {
                if (!CheckAuthorizationIsCorrect(credentials))
                {
                    return null;
                }
                GUIcommon.InvokeIfRequired(() =>
                {
                    if (GUIcommon.ConfirmDlg(this, ConfiguratorMainStrings.LicenceNotFoundConfDialog, ConfiguratorMainStrings.LicenceNotFoundConfDialogTitle))
                    {
                        RunInstallLicenceDialog(credentials);
                    }
                });
                ShowConnectToServerView(credentials);
                return null;
            }
            // Any non-empty message means the client and server products or protocols do not
            // match, and connecting stops after showing it.
            var configuratorMsg = new ProductTypeComparer().GetComparationResult(new ProductTypeInfo(), connectedServerCallevelGorizontProductType, connectedServerCallevelGorizontProtocolVersion,
                connectedServerCallevelGorizontProtocolVersion, AutoUpdateStrings.ClientIncorrectProtocolVersion).GetComparationResultMessage();
            if (configuratorMsg != string.Empty)
            {
                GUIcommon.ShowInfo(this, configuratorMsg);
                return null;
            }
            // The configuration protocol number must match exactly; otherwise the config format is
            // refused.
            if (serverInfo.ConfigurationProtocolVersion != new ProductTypeInfo().GetConfigurationProtocolVersionNumber())
            {
                _successCheckAuthorize = false;
                GUIcommon.ShowInfo(this, ConfigStorageStrings.VersionsWrongConfServ);
                return null;
            }
            if (serverInfo.ServerState == ServerStates.NoLicense)
            {
                GUIcommon.InvokeIfRequired(() =>
                {
                    if (credentials == null || !CheckAdminCredentials(credentials))
                    {
                        return;
                    }
                    bool installLicMode = CommandLineArgs.Create().InstallLicMode;
                    if (installLicMode)
                    {
                        Logger.LogInfo("Режим установки лицензии.");
                    }
                    if (installLicMode
                        || GUIcommon.ConfirmDlg(this, ConfiguratorMainStrings.LicenceNotFoundConfDialog, ConfiguratorMainStrings.LicenceNotFoundConfDialogTitle)
                        )
                    {
                        RunInstallLicenceDialog(credentials);
                    }
                    if (installLicMode)
                    {
                        Close();
                    }
                });
                ShowConnectToServerView(credentials);
                return null;
            }
            else
            {
                // Only here are the server id and edition recorded; ConnectionStart relies on
                // _serverId being set.
                _serverId = serverInfo.ServerId;
                ConfiguratorServerInfo = new ConfiguratorServerInfo(_serverId, credentials, serverInfo.LtvGorizontEdition);
            }
            var serverUrl = credentials.GetServerUrl();
            var configProvider = new Common.AdvancedConfigProvider(serverUrl, credentials.AuthInfo, 30 * 1000);
            try
            {
                CommonConfig result = configProvider.GetFullConfig();
                _successCheckAuthorize = true;
                return result;
            }
            catch (ConfigProviderStorageCorruptedException)
            {
                if (!GUIcommon.ConfirmDlg(this, ConfigStorageStrings.EhkIsCorruptedQuest))
                {
                    _successCheckAuthorize = false;
                    return null;
                }
                GUIcommon.InvokeIfRequired(delegate
                {
                    ConfigStorage.ConfiguratorStorageHelper.WaitDialogWithTryCatch(a =>
                    {
                        var serverUrlBck = configProvider.GetStorageUrl(true);
                        configProvider.MakeCurrentServerMainFromBackup(serverUrlBck);
                        return null;
                    }, () =>
                    {
                        GUIcommon.ShowInfo(this, ConfigStorageStrings.SuccessTryConnect);
                        Close();
                    }, this);
                });
                return null;
            }
            catch (ConfigProviderException)
            {
                _successCheckAuthorize = true;
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the CheckCanConfigureCommand reply carries no exception.
        /// Authentication-type errors show a no-rights message, and any other error returns false
        /// silently.
        /// </summary>
        private bool CheckAdminCredentials(Credentials credentials)
        {
            bool authOk = false;
            new WaitDialog(null, ConfiguratorMainStrings.ConnectingToServer, host =>
            {
                var res = RequestSender.SendRequest(new CheckCanConfigureCommand(credentials.GetServerUrl(), credentials.AuthInfo));
                authOk = res == null;
                if (res != null)
                {
                    if (res.IsOfType(typeof(ServerNotAuthentificatedException)) ||
                        res.IsOfType(typeof(ConfigStorageAuthException)) ||
                        res.IsOfType(typeof(ConfigProviderAuthException)))
                    {
                        GUIcommon.ShowInfo(this, LicenseInstallWindowStrings.UserHasNoRightsToInstallLicence);
                    }
                }
                return true;
            }).Run();
            return authOk;
        }

        /// <summary>
        /// Any reply within the 15000 ms timeout proves the credentials are valid. Unreachable and
        /// wrong-login errors get specific messages, and other errors show their own message.
        /// </summary>
        private bool CheckAuthorizationIsCorrect(Credentials credentials)
        {
            bool authIsCorrect = false;
            GUIcommon.InvokeIfRequired(delegate
            {
                ConfigStorage.ConfiguratorStorageHelper.WaitDialogWithTryCatch(a =>
                {
                    try
                    {
                        //пытаемся обратиться к серверу с нужными credentials, для проверки авторизации
                        var requestObj = new SetOrGetTimeRequest(credentials.GetServerUrl(), credentials.AuthInfo, SetOrGetTimeRequest.SetOrGetTimeAction.Get, 0);
                        requestObj.TimeoutMs = 15 * 1000;
                        ServerRequestSender.Send(requestObj, requestObj.TimeoutMs);
                        authIsCorrect = true;
                        return null;
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() == typeof(ServerConnectionException))
                        {
                            GUIcommon.ShowInfo(this, CommonStrings.MsgServerUnavailable);
                        }
                        else if (ex.GetType() == typeof(ServerNotAuthentificatedException))
                        {
                            GUIcommon.ShowInfo(this, CommonStrings.MsgWrongAuthentificate);
                        }
                        else
                        {
                            GUIcommon.ShowInfo(this, ex.Message);
                        }
                    }
                    return null;
                }, () => { }, this);
            });
            return authIsCorrect;
        }

        public string GetFormattedLogStr(string info)
        {
            return info;
        }

        /// <summary>
        /// Repeats the login while Authenticate succeeds but TryAuthorize fails; credentials are
        /// passed by ref so each round uses what the user entered. A cancelled login closes the
        /// window, and an accepted one goes on to ConnectionStart.
        /// </summary>
        public void ShowConnectToServerView(Credentials credentials = null)
        {
            ServersConfigEditor.GetServersConfigEditor?.StopServersUpdating();
            Hide();
            var passInput = new AuthenticationService(_authHistoryController, _selfDiagnostics);
            var style = new AuthenticationWindowParameters(ConfigStorageStrings.ConfName, credentials?.GetServerUrl(), true, true);
            bool authenticated;
            while ((authenticated = passInput.Authenticate(this, style, ref credentials)) && !TryAuthorize(credentials))
            {
            }
            if (authenticated)
            {
                ConnectionStart(credentials);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Replaces the window content with a new editor and shows the window. Fake-connect mode
        /// hides the servers and apply buttons and skips the provider, server updates and
        /// statistics.
        /// </summary>
        public void ShowCommonConfigEditorPage(CommonConfig cmnConfig, bool isFakeConnect)
        {
            var cece = new CommonConfigEditor(FrameDecodingService, DisabledFeaturesInfo);
            cece.Initialize(ConfiguratorServerInfo, cmnConfig);
            Content = cece;
            if (!IsVisible)
            {
                Show();
            }
            if (isFakeConnect)
            {
                StagesControl.GetGeneralEditor.bServers.Visibility = Visibility.Collapsed;
                StagesControl.GetGeneralEditor.bSettingsApply.Visibility = Visibility.Collapsed;
                return;
            }
            var serverUrl = ConfiguratorServerInfo.credentials.GetServerUrl();
            // A fresh provider replaces the one ConnectionStart made, with 30000 instead of 120000
            // as its third argument.
            _connectedConfigProvider = new Common.AdvancedConfigProvider(serverUrl, ConfiguratorServerInfo.credentials.AuthInfo, 30 * 1000);
            ServersConfigEditor.GetServersConfigEditor?.StartServersUpdating();
            if (cmnConfig != null)
            {
                StatisticsWriter.WriteKey(StatisticsKeys.Configurator.ConfigNotNull);
            }
            StatisticsWriter.WriteKey(StatisticsKeys.Configurator.Connected);
        }

        #region KOSTYL_METHODS
        /// <summary>
        /// After a confirmation, loads a CommonConfig from a chosen .CmnConf file with
        /// BinaryFormatter. A failed read only shows a message, and if no config is held afterwards
        /// an empty CommonConfig is created so the editor always has one.
        /// </summary>
        private void KostylFillCommonConfig()
        {
            GUIcommon.InvokeIfRequired(() =>
            {
                if (GUIcommon.ConfirmDlg(this, ConfigStorageStrings.OpenEmptyConfigurator))
                {
                    var ofd = new OpenFileDialog
                    {
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                        FileName = "",
                        DefaultExt = ".CmnConf",
                        Filter = ConfiguratorStartPageStrings.OpenConfigDialogFilter + "|*.CmnConf"
                    };
                    var dialogResult = ofd.ShowDialog();
                    if (dialogResult == true)
                    {
                        InitialPath = Path.GetDirectoryName(ofd.FileName);
                        try
                        {
                            BinaryFormatter bFormatter = new BinaryFormatter();
                            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(ofd.FileName)))
                            {
                                _commonConfig = (CommonConfig)bFormatter.Deserialize(stream);
                            }
                        }
                        catch (Exception)
                        {
                            GUIcommon.ShowInfo(this, ConfigStorageStrings.ErrorOpenConfigFile);
                        }
                    }
                }
            });
            if (_commonConfig == null)
            {
                _commonConfig = new CommonConfig();
            }
        }
        #endregion

        /// <summary>
        /// Starts the license installer with the server's IP, port and authentication info.
        /// </summary>
        private void RunInstallLicenceDialog(Credentials credentials)
        {
            LicenseInstallerConstructor.CreateAndStart(credentials.ServerIp, credentials.ServerPort, credentials.AuthInfo);
        }

        /// <summary>
        /// Sends the unblock request through ExecSrvCmd, which returns any failure as the dialog's
        /// Result. On success it shows a message and closes the sending window, which ends its
        /// ShowDialog in TryConnectToServer.
        /// </summary>
        private void OnUnblockServerRequest(object sender, EventArgs arg)
        {
            var serverUrl = ConfiguratorServerInfo.credentials.GetServerUrl();
            var wd = new WaitDialog(this, ServerSettingsEditorStrings.UnblockServerRequest, host =>
            {
                return ExecSrvCmd(new UnblockServerRequest(serverUrl));
            }, false);
            wd.Run();
            if (wd.Result is Exception ex)
            {
                LogManager.LogError(ex, "Не удалось разблокировать сервер");
                GUIcommon.ShowInfo(this, ServerSettingsEditorStrings.UnblockServerFailed);
                return;
            }
            GUIcommon.ShowInfo(this, ServerSettingsEditorStrings.ServerIsUnblocked);
            (sender as Window)?.Close();
        }

        /// <summary>
        /// Cleans the plan image folder named after the config id. A file is deleted if its name is
        /// not a Guid, or if its Guid has no plan index in cmnConfig.Plans (index below 0); other
        /// files are kept.
        /// </summary>
        private void RemovePlans(CommonConfig cmnConfig)
        {
            if (Directory.Exists(Path.Combine(AppPaths.PlansImagesPathConfigurator, cmnConfig.Id.ToString())))
            {
                var fileNames = Directory.GetFiles(Path.Combine(AppPaths.PlansImagesPathConfigurator, cmnConfig.Id.ToString()));
                foreach (var fileName in fileNames)
                {
                    if (Guid.TryParse(Path.GetFileName(fileName), out Guid imageId))
                    {
                        if (PlansCommonProcessor.GetPlansIndexByImageId(imageId, cmnConfig.Plans) < 0)
                        {
                            FileHelper.DeleteFile(fileName);
                        }
                    }
                    else
                    {
                        FileHelper.DeleteFile(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Hides this window and shows StorageIsLostView only when it initialised. Returns true
        /// only if that view raised SuccessfullyConnected, so an uninitialised view always yields
        /// false.
        /// </summary>
        private bool ShowStorageIsLostVew(Credentials credentials, StorageStatus storageStatus)
        {
            var sll = new StorageIsLostView(_connectedConfigProvider, this.ConfiguratorServerInfo.ServerId,
                credentials, storageStatus, _authHistoryController, new Common.UserInteractiveService());
            Visibility = Visibility.Hidden;
            bool successfullyConnected = false;
            sll.SuccessfullyConnected += () =>
            {
                sll.Close();
                successfullyConnected = true;
            };
            if (sll.IsInit)
            {
                sll.ShowDialog();
            }
            return successfullyConnected;
        }

        /// <summary>
        /// Disposes the video provider creator and the current content if it is disposable.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _decodedVideoProviderCreator?.Dispose();
            (Content as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Cancels closing while the content implements ICloseableContent and reports CanBeClosed
        /// false, unless SkipAskingBeforeClosing is set.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (SkipAskingBeforeClosing)
            {
                return;
            }

            var closeableContent = Content as ICloseableContent;

            if (closeableContent != null && !closeableContent.CanBeClosed)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Unregisters from the self-diagnostics issue check; the window's close handlers do not
        /// call this method.
        /// </summary>
        public void Dispose()
        {
            _selfDiagnostics.UnregisterSelfFromIssueCheck();
        }
    }
}
