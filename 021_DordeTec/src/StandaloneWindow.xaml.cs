/*
 * Drives the standalone server's status window, which normally lives in the system tray. Closing
 * the window hides it and shows a tray balloon, while a real exit goes through confirmation,
 * authentication and Core.ShutdownFromStandalone. The _canClose flag joins these paths: every exit
 * calls Close, and the Closing handler reads the flag to choose between hiding and shutting down.
 * An interprocess listener reopens the window when a process started from the same folder sends
 * ShowStatusWindowNotify, and in NVR mode the window is made modal and is never hidden.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.Config.Impl;
using Gardalor.ClientServer;
using Gardalor.GUI;
using Gardalor.Server.Utils;
using Gardalor.FileSystem.GUI.Common;
using Gardalor.Logging;
using GUISDK;
using Gardalor.GUI.Demo;
using Gardalor.SelfDiagnostics.Issues;
using Localization;
using Localization.Strings;
using Gardalor.Server.SelfDiagnostic;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Gardalor.Server.GUI;
using Gardalor.Server.Utils.InitializeServer;

namespace DordeTec
{
	public partial class StandaloneWindow : DxHostWindow, IStandaloneWindow, IDisposable
	{
	    private readonly NvrHelper _nvrHelper;
		private readonly SystrayMenu _systrayMenu;
		private readonly StandaloneInfoUpdater _standaloneInfoUpdater;
		/// <summary>
		/// Only the Closing handler reads this flag: true lets the close go on to server shutdown,
		/// and false turns it into a hide to the tray.
		/// </summary>
		private bool _canClose;
        private readonly bool _hideStandaloneStatusWindowOnStartup;
	    private readonly InterproccessEventsExchange _interproccessEventsExchange;
        private readonly IAuthorizator _authorizator;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IAuthenticationService _authenticationService;
        private readonly IssueRaiser _issueRaiser;

        public StandaloneWindow(
            bool hideStandaloneStatusWindowOnStartup,
            NvrHelper nvrHelper,
            SystrayMenu systrayMenu,
            StandaloneInfoUpdater standaloneInfoUpdater,
            IAuthorizator authorizator,
            IChannelsConfigReader channelsConfigReader,
            ServerSelfDiagnostics serverSelfDiagnostics,
            ClientAutostarter clientAutostarter,
            IAuthenticationService authenticationService,
            IssueRaiser issueRaiser,
            ApplicationTerminator appTerminator)
		{
            // Only this dependency is null-checked; the others are stored as given.
            if (channelsConfigReader == null) throw new ArgumentNullException(nameof(channelsConfigReader));

			InitializeComponent();
            _hideStandaloneStatusWindowOnStartup = hideStandaloneStatusWindowOnStartup;
            _nvrHelper = nvrHelper;
		    _systrayMenu = systrayMenu;
		    _standaloneInfoUpdater = standaloneInfoUpdater;
            _authorizator = authorizator;
            _channelsConfigReader = channelsConfigReader;
            _authenticationService = authenticationService;
            _issueRaiser = issueRaiser;
			Title = GetProgTitle();
			_systrayMenu.CloseAndStopEvent += SystemTrayCloseAndStop;
			_systrayMenu.ShowAndActivateEvent += SystemTrayShowAndActivate;
            // The content StatusWindow shares this window's info updater and authentication
            // service instances.
            Content = new StatusWindow(_nvrHelper, _standaloneInfoUpdater, _channelsConfigReader, serverSelfDiagnostics, _authenticationService);
            var ipcPathsProvider = new IpcExchangePathProvider(new ClientConfigRootPathProvider().ConfigPaths);
            // The exchange is identified by the file name statuswndcexchange.bin under the client
            // config IPC path; listening starts here and stops only in AllowAndClose.
            _interproccessEventsExchange = new InterproccessEventsExchange(ipcPathsProvider, "statuswndcexchange.bin")
            {
                EventReceived = ProcessShowStatusWindowEvent
            };
            _interproccessEventsExchange.StartListen(false);

            SourceInitialized += StandaloneWindowSourceInitialized;
            Loaded += StandaloneWindow_Loaded;
            Closing += StandaloneWindow_Closing;
            SdkGui.InitializeStandartResources();
		    // LaunchClientIfNeeded is async void, so the constructor carries on as soon as that
		    // method reaches its first await.
		    clientAutostarter.LaunchClientIfNeeded();
		}
        public void Dispose()
	    {
        }

	    private void ProcessShowStatusWindowEvent(object sender, EventArg<InterprocessEventBase> arg)
        {
	        try
	        {
                // The event is ignored if it is another type, has no initiator path, or comes from
                // an initiator in a different directory from this executable. The directory
                // comparison is case-sensitive, so C:\App and c:\app count as different.
                var notify = arg.Value as ShowStatusWindowNotify;
                if (notify == null) return;

	            if (String.IsNullOrEmpty(notify.InitiatorFullPath)) return;

                var ansFolder = Path.GetDirectoryName(notify.InitiatorFullPath);
                var currentFolder = Path.GetDirectoryName(AppModeManager.VitexeFullName);
                if (!String.Equals(ansFolder, currentFolder, StringComparison.InvariantCulture)) return;

	            // BeginInvokeIfRequired queues the show on the UI thread without waiting for it to
	            // run.
	            GUIcommon.BeginInvokeIfRequired(CheckClientDialogAndShowWindow);
	        }
	        catch (Exception err)
            {
                Log.Error(err, "sdjiosjqwidhsqwuidhuqwdhiwshdiq");
	        }
        }

	    private async void StandaloneWindow_Loaded(object sender, RoutedEventArgs e)
	    {
	        try
	        {
	            if (!(sender is StandaloneWindow)) return;

                // The window is activated one second after loading and may be hidden two seconds
                // later; only then, about three seconds in, does the info updater start.
                await System.Threading.Tasks.Task.Delay(1000);
	            Activate();

                await System.Threading.Tasks.Task.Delay(2000);
                if (_hideStandaloneStatusWindowOnStartup) Hide();

                _standaloneInfoUpdater.StartUpdate();
	        }
	        catch (Exception ex) { Log.Error(ex, "stwndld"); }
	    }

        private static string GetProgTitle()
        {
            // Non-demo builds pass an empty prefix to the version title helper.
            var progTitle = AppModeManager.IsDemoVersion ? Localization.Strings.DordeTec.StatusWindow.DemoVersionProgramName : String.Empty;
            progTitle = VersionUtils.GetServerProgTitle(ProductInfo.Current, progTitle);
            return progTitle;
        }

		private void SystemTrayShowAndActivate(object sender, EventArgs e)
		{
		    // Unlike the IPC path, the tray command shows the window synchronously.
		    GUIcommon.InvokeIfRequired(CheckClientDialogAndShowWindow);
		}

		private void AllowAndClose()
		{
		    // Listening stops and _canClose is set before Close, so the Closing handler takes the
		    // shutdown path.
		    _interproccessEventsExchange.StopListen();
		    _canClose = true;
			Close();
		}

		public void CloseClientAndHide()
		{
			// Clearing the flag makes the next Close end as a hide, except in demo mode, where the
			// Closing handler forces the flag to true.
			_canClose = false;
			Close();
		}

        private void CheckClientDialogAndShowWindow()
        {
            Visibility = Visibility.Visible;
            Activate();
        }

        private void SystemTrayCloseAndStop(object sender, EventArgs e)
        {
            try
            {
                if (!GUIcommon.ConfirmDlg(this, Localization.Strings.DordeTec.StatusWindow.ExitConfirm)) return;

                var info = _standaloneInfoUpdater.GetStandaloneInfo();
                if (info.IsInvalidServer)
                {
                    AllowAndClose();
                    return;
                }

                var localhostPath = UrlPathHelper.GetPath("127.0.0.1", info.ServerPort);
                var credentials = new AuthenticationRequest(Localization.Strings.Configurator.ConfigStorage.StandNameClose, localhostPath);
                // A false result returns without closing.
                if (!_authenticationService.Authenticate(this, credentials, out _)) return;

                AllowAndClose();
            }
            catch (Exception err)
            {
                Log.Error(err, "lkdoqwdkqpwkdp[qwkdp[");
            }
        }

        /// <summary>
        /// Checks run in order, and the first failure shows a message and returns false. A database
        /// exception during lookup also raises AuthService_DbCriticalFailure tagged with the client
        /// type. An unknown user, a blocked user and a group without CanShutdown are each refused,
        /// and only the password hash is used for the lookup.
        /// </summary>
        public bool TryAuthorize(Credentials credentials)
        {
            User user;
            try
            {
                user = _authorizator.TryGetAuthenticatedUser(credentials.Passhash);
            }
            catch (Exception)
            {
                var issue = new AuthService_DbCriticalFailure(IssueCode.GardalorG_AuthService_DbCriticalFailure);
                issue.SetClientType(credentials.ClientType);
                _issueRaiser.RaiseIssue(issue);
                GUIcommon.ShowInfo(null, Localization.Strings.Configurator.ConfigStorage.ErrorCheckUser);
                return false;
            }

            if (user == null)
            {
                GUIcommon.ShowInfo(null, Localization.Strings.Common.MsgWrongAuthentificate);
                return false;
            }

            if (user.IsBlocked)
            {
                GUIcommon.ShowInfo(ConfigStorage.Errors.UserBlocked);
                return false;
            }

            if (!user.Group.CanShutdown)
            {               
                GUIcommon.ShowInfo(this, Localization.Strings.DordeTec.StatusWindow.UserHasNoRights);
                return false;
            }

            return true;
        }

        private void StandaloneWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Demo mode always closes for real, after optionally showing the questionary.
            if (AppModeManager.IsDemoVersion)
            {
                _canClose = true;

                if (AppModeManager.ShowDemoQuestionary) ShowDemoQuestionary();
            }

            if (_canClose)
            {
                // The wait cursor is set and status updates stop before ShutdownFromStandalone,
                // which is called synchronously inside this handler.
                Mouse.OverrideCursor = Cursors.Wait;
                _standaloneInfoUpdater.StopUpdate();
                Core.ShutdownFromStandalone();
                return;
            }

            // From here the close is always cancelled. The window is hidden to the tray only if
            // NVR mode is off and any logged-in user may shut down.
            e.Cancel = true;

            var loggedUser = ConfigSet.CurrentUser;
            if (loggedUser != null && !loggedUser.Group.CanShutdown)
            {
                GUIcommon.ShowInfo(this, Localization.Strings.GUI.MainWindow.UserHaveNoRightsToCloseClient, loggedUser.Name);
                return;
            }

            if (_nvrHelper.IsNvrMode) return; // so not closable

            Hide();
            _systrayMenu.ShowBallonInTray(_standaloneInfoUpdater.GetStandaloneInfo().BallonServerState);
        }

	    private void ShowDemoQuestionary()
	    {
	        try
	        {
	            // The query template carries placeholders {0} and {1} for the answer number and
	            // the answer comment.
	            var queryData = new DemoQuestionaryQueryData("answernumber={0}&answercomment={1}");
	            new DemoQuestionaryPresenter(this, queryData).ShowDemoQuestionary();
	        }
	        catch (Exception e)
	        {
	            // A questionary failure is only logged, so the demo close still goes ahead.
	            Log.CommonLog.LogException(e, "error occurred while showing demo questionary");
	        }
	    }

		/// <summary>
		/// This static handler casts sender back to the window. Outside NVR mode, or without a
		/// native handle, it does nothing; in NVR mode it passes the HWND to
		/// NvrWindowHelper.SetDialogModalForNvr.
		/// </summary>
		private static void StandaloneWindowSourceInitialized(object sender, EventArgs e)
		{
		    try
		    {
		        var window = (StandaloneWindow)sender;
		        if (!window._nvrHelper.IsNvrMode) return;

		        var source = (HwndSource)PresentationSource.FromVisual(window);
		        if (source == null) return;

		        IntPtr hwnd = source.Handle;
		        if (hwnd == IntPtr.Zero) return;

                NvrWindowHelper.SetDialogModalForNvr(hwnd);
		    }
            catch (Exception exception)
		    {
                Log.CommonLog.LogException(exception, "Standalone Source Initialized fail.");
            }
        }

        /// <summary>
        /// The base handler runs first, then DragMove lets the user move the window by dragging it.
        /// </summary>
        private void StandaloneWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
