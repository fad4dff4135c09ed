using System;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.SelfDiagnostics;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.TabApplying;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.ConnectToServer
{
    /// <summary>
    /// The configurator's start: asks the login (or takes it from the command line), checks the server
    /// (reachable, not blocked, login, licence, product and configuration protocol), connects to the system's config
    /// storage and gets the whole config, offering on the way what the resolver can do about a blocked server, a
    /// missing licence or a lost storage. A connection that succeeds raises ConnectWasSuccess with what it got; the
    /// main window is hidden while the login is asked (IsActiveChanged). It is also the editor's switch back to this
    /// start (reconnect, close).
    /// </summary>
    internal class ConfiguratorStartWindowVm : BaseViewModel, IConfiguratorSwitch
    {
        private readonly IServerAndStorageProblemsResolver _problemsResolver;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IAuthentificationGetter _authentificationGetter;
        private readonly IAsyncServerConnector _asyncServerConnector;
        private readonly IServerConnector _serverConnector;
        private readonly IssueRaiser _issueRaiser;
        private readonly AuthHistoryController _authHistoryController;
        private readonly IWaitDialog _waitDialog;

        public ConfiguratorStartWindowVm(
            IServerAndStorageProblemsResolver problemsResolver,
            IUserInteractiveService userInteractiveService,
            DisabledFeaturesInfo disabledFeaturesInfo,
            IAuthentificationGetter authentificationGetter,
            IAsyncServerConnector asyncServerConnector,
            IServerConnector serverConnector,
            IssueRaiser issueRaiser,
            AuthHistoryController authHistoryController,
            IWaitDialog waitDialog)
        {
            _problemsResolver = problemsResolver;
            _userInteractiveService = userInteractiveService;
            DisabledFeaturesInfo = disabledFeaturesInfo;
            _authentificationGetter = authentificationGetter;
            _asyncServerConnector = asyncServerConnector;
            _serverConnector = serverConnector;
            _issueRaiser = issueRaiser;
            _authHistoryController = authHistoryController;
            _waitDialog = waitDialog;
        }

        /// <summary>A connection succeeded: the server, login, config and storage that it got.</summary>
        public event Action<StartedConnectionParams> ConnectWasSuccess;

        /// <summary>True: show the main window; false: hide it (the login is asked).</summary>
        public event Action<bool> IsActiveChanged;

        /// <summary>The configurator ends (the login was cancelled, or the editor closes it).</summary>
        public event Action NeedClose;

        public DisabledFeaturesInfo DisabledFeaturesInfo { get; private set; }

        /// <summary>The test states of the channels of the connected config.</summary>
        public IChannelsTestingStatusStorage ChannelsTestingStatusStorage { get; private set; }

        /// <summary>The login of the last connection.</summary>
        public Credentials Credentials { get; private set; }

        /// <summary>Starts: connects with the login of the command line (server, port and user given), else asks it.</summary>
        public async Task ConstructAsync(CommandLineArgs commandLineArgs)
        {
            Credentials credentials = null;
            bool askLogin = true;
            if (commandLineArgs != null && !string.IsNullOrEmpty(commandLineArgs.ServerIp) && commandLineArgs.ServerPort != 0
                && !string.IsNullOrEmpty(commandLineArgs.UserName))
            {
                credentials = new Credentials(commandLineArgs.ServerIp, commandLineArgs.ServerPort,
                    new AuthInfo(commandLineArgs.UserName, commandLineArgs.PasswordHash) { UserType = commandLineArgs.UserType });
                askLogin = false;
            }
            await ConnectAsync(credentials, askLogin);
        }

        /// <summary>Connects again with the login (asked again first when needLogin).</summary>
        public async Task ReConnectAsync(IUserCredentials credentials, bool needLogin)
        {
            var current = credentials as Credentials
                ?? (credentials == null ? null : new Credentials(credentials.ServerIp, credentials.ServerPort, credentials.GetAuthInfo()));
            await ConnectAsync(current, needLogin);
        }

        public void Close()
        {
            NeedClose?.Invoke();
        }

        /// <summary>Until a connection succeeds or the user cancels the login: ask the login (when needed), check the server, connect to the storage.</summary>
        public async Task<bool> ConnectAsync(Credentials credentials, bool askLogin)
        {
            while (true)
            {
                if (askLogin || credentials == null)
                {
                    IsActiveChanged?.Invoke(false);
                    credentials = _authentificationGetter.TryGetCredentials(credentials, _authHistoryController);
                    if (credentials == null)
                    {
                        Close();
                        return false;
                    }
                }
                askLogin = true;

                var serverParams = await CheckServerAsync(credentials);
                if (serverParams == null)
                    continue;

                StorageConnectionParams storageParams = await ConnectToStorageAsync(credentials, serverParams.ServerInfo.ServerId);
                if (storageParams == null)
                    continue;

                _authentificationGetter.SaveLastCredentials(_authHistoryController);
                Credentials = credentials;
                var config = storageParams.CommonConfig;
                var user = config.FindUserByAuthInfo(credentials.AuthInfo) ?? config.Users.FirstOrDefault();
                var channelsTestingStatusStorage = new ChannelsTestingStatusStorage(config, new ChannelServerProvider(config, user));
                ChannelsTestingStatusStorage = channelsTestingStatusStorage;
                IsActiveChanged?.Invoke(true);
                var copyHolder = new CommonConfigCopyHolder();
                copyHolder.UpdateCommonConfigAsync(config);
                ConnectWasSuccess?.Invoke(new StartedConnectionParams(serverParams.ServerInfo.ServerId, credentials, config,
                    copyHolder, storageParams.StorageId));
                await channelsTestingStatusStorage.InitAllStatusesAsync();
                return true;
            }
        }

        /// <summary>The server's check, once what can be resolved is resolved; null when the login must be asked again.</summary>
        private async Task<ServerConnectionParams> CheckServerAsync(Credentials credentials)
        {
            while (true)
            {
                _waitDialog.StartLongOperation(Strings.Configurator.ConfiguratorMain.ConnectingToServer);
                ServerConnectionParams serverParams;
                try
                {
                    serverParams = await _asyncServerConnector.GetServerConnectionParamsAsync(credentials, new ProductTypeInfo(), new ProductTypeComparer());
                }
                finally
                {
                    _waitDialog.Hide();
                }
                switch (serverParams.Status)
                {
                    case ServerConnectionStatus.Success:
                        return serverParams;
                    case ServerConnectionStatus.BlockedServer:
                        if (await _problemsResolver.TryUnblockServerAsync(credentials))
                            continue;
                        return null;
                    case ServerConnectionStatus.IncorrectLicence:
                        if (_problemsResolver.TryInstallLicense(credentials, _userInteractiveService) == LicenseInstall.LicenseInstallationStatus.Succeeded)
                            continue;
                        return null;
                    default:
                        _issueRaiser.RaiseIssue(new ClientIssue(credentials.GetServerUrl(), serverParams.Status + " " + serverParams.ErrorStr));
                        _userInteractiveService.ShowInfo(string.IsNullOrEmpty(serverParams.ErrorStr) ? Strings.Common.MsgServerUnavailable : serverParams.ErrorStr);
                        return null;
                }
            }
        }

        /// <summary>The storage's connection with the whole config, once what can be resolved is resolved; null when the login must be asked again.</summary>
        private async Task<StorageConnectionParams> ConnectToStorageAsync(Credentials credentials, Guid serverId)
        {
            while (true)
            {
                try
                {
                    credentials.StorageUrl = _serverConnector.GetStorageUrl(credentials);
                }
                catch (ConfigProviderException e)
                {
                    Logger.LogException(e, "The storage address of " + credentials.GetServerUrl() + " could not be got");
                    credentials.StorageUrl = credentials.GetServerUrl();
                }

                _waitDialog.StartLongOperation(Strings.Configurator.ConfiguratorMain.ConnectingToServer);
                StorageConnectionParams storageParams;
                try
                {
                    storageParams = await _asyncServerConnector.TryConnectToStorageAsync(credentials);
                }
                finally
                {
                    _waitDialog.Hide();
                }
                switch (storageParams.Status)
                {
                    case StorageConnectionStatus.Success:
                        return storageParams;
                    case StorageConnectionStatus.StorageIsLost:
                        if (_problemsResolver.TryFixStorageIsLostProblem(credentials, storageParams.StorageStatus, serverId, _authHistoryController, _userInteractiveService))
                            continue;
                        return null;
                    case StorageConnectionStatus.StorageIncorrectLicence:
                        if (_problemsResolver.TryFixStorageWithoutLicenceProblem(credentials, storageParams.StorageStatus, _authHistoryController, _userInteractiveService))
                            continue;
                        return null;
                    case StorageConnectionStatus.WrongUserOrPassword:
                        _userInteractiveService.ShowInfo(Strings.DordeTec.StatusWindow.WrongUserOrPassword);
                        return null;
                    case StorageConnectionStatus.NoAccessToConfigure:
                        _userInteractiveService.ShowInfo(Strings.Configurator.ConfiguratorMain.UserHasNoRights);
                        return null;
                    case StorageConnectionStatus.EhkIsCorrupted:
                        _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.EhkIsCorruptedQuest);
                        return null;
                    default:
                        _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.ErrorMainIsUnavailable);
                        return null;
                }
            }
        }
    }
}
