using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.Config.ConfigAcquiring.Retrival;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.SelfDiagnostics;
using Gardalor.GUI.ServerStatusInfo;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Util;
using GUISDK;
using SolraRix.Properties;
using MainWindowStrings = Localization.Strings.BelsaTia.MainWindow;
using MessageBox = System.Windows.MessageBox;
using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Application = System.Windows.Forms.Application;
using MenuItem = System.Windows.Forms.MenuItem;
using BackgroundWorker = System.ComponentModel.BackgroundWorker;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;
using ContextMenu = System.Windows.Forms.ContextMenu;
using DoWorkEventArgs = System.ComponentModel.DoWorkEventArgs;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace SolraRix
{
	public partial class MainWindow: Window, IWpfWindow, IDisposable
	{
		/// <summary>
		/// Static because the static GetServerPort reads it; each construction overwrites it.
		/// </summary>
		private static ISingleServerConfigReader _singleServerConfigReader;
		readonly IAuthenticationService _authenticationService;
		/// <summary>
		/// Milliseconds between polls; also the pause after a failed poll.
		/// </summary>
		private const int AskInfoInterval = 5000;

		/// <summary>
		/// Last state applied by UpdateStatus. DisableWindow sets it to null, which also drops the
		/// WasAvailableAtleastOnce history that UpdateServerState carries forward from it.
		/// </summary>
		private ServerState _currentState;
		private string _curBalloonText = "";
		/// <summary>
		/// A balloon is shown only when this differs from _curBalloonText, so an unchanged message
		/// never pops up twice.
		/// </summary>
		private string _newBalloonText = "";
		/// <summary>
		/// When true, UpdateStatus drops the next state it receives and clears the flag, so a stale
		/// state cannot overwrite the placeholder set by DisableWindow.
		/// </summary>
		private bool _skipOneUpdate;
		/// <summary>
		/// Kept even while minimized so OnStateChanged can push it to the view model once the
		/// window is restored.
		/// </summary>
		private string _cachedServerStatusText = string.Empty;

		/// <summary>
		/// Consecutive polls where the server runs but does not answer. This counter counts every
		/// such poll, while the next one counts them only after an answer was seen once;
		/// UpdateStatus resets both on any available or not-running state.
		/// </summary>
		int _notAvailableCounterWithoutOnceAvailable;
		int _notAvailableCounterWithOnceAvailable;

		/// <summary>
		/// Set only by the confirmed tray Close item; until then Window_Closing hides the window
		/// instead of closing it.
		/// </summary>
		bool _canClose;
		bool _disposed;
		readonly BackgroundWorker _refreshWorker;
		readonly NotifyIcon _notifyIcon;
		readonly IssueRaiser _issueRaiser;
		readonly StatusInfoSelfDiagnostics _statusInfoSelfDiagnostics;
		private readonly appHoster.AppHosting.IAppTerminator _appTerminator;
		private readonly ServerStatusInfoViewModel _serverStatusInfoViewModel;
		private UiServerStatus _serverStatus = UiServerStatus.Err;

		/// <summary>
		/// Consecutive polls with no server process while the server was not stopped from this
		/// window; once it passes MaxServerDownCounter the worker starts the service.
		/// </summary>
		private int _serverDownCounter;
		// __КОНСТАНТЫ__
		private const int MaxServerDownCounter = 10;
		/// <summary>
		/// Each poll takes AskInfoInterval plus the time of the request itself, so both spans are
		/// lower bounds: 2160 × 5 s = 10800 s, 120 × 5 s = 600 s.
		/// </summary>
		private const int MaxNotAvailableCounterWithoutOnceAvailable = 2160; //примерно три часа
		private const int MaxNotAvailableCounterWithOnceAvailable = 120; //сборс без перезапуска сервера спустя 10 минут
		private const string DefaultServiceName = "CallevelGorizont Server";
		/// <summary>
		/// Starts true, so a server that is absent at startup is not auto-started;
		/// UpdateServerState sets it to false the first time the service is seen running.
		/// </summary>
		private bool _isServerManuallyStopped = true;
		private readonly IManagedProcessService _managedProcessService = ServicesFactory.Instance().GetManagedProcessService();


		/// <summary>
		/// Also forms the suffix of the mutex name, so one instance runs per service name.
		/// </summary>
		readonly string _serviceSearchName;
		Mutex _mutex;

		public MainWindow(ISingleServerConfigReader singleServerConfigReader, IAuthenticationService authenticationService,
			IssueRaiser issueRaiser, StatusInfoSelfDiagnostics statusInfoSelfDiagnostics, IssuesContainerViewModel issuesContainerViewModel, appHoster.AppHosting.IAppTerminator appTerminator)
		{
			if (authenticationService == null) throw new ArgumentNullException(nameof(authenticationService));
			if (issueRaiser == null) throw new ArgumentNullException(nameof(issueRaiser));

			_singleServerConfigReader = singleServerConfigReader;
			_authenticationService = authenticationService;
			_issueRaiser = issueRaiser;
			_statusInfoSelfDiagnostics = statusInfoSelfDiagnostics;
			_appTerminator = appTerminator;

			// Must run before InitializeMutex, which builds the mutex name from this value.
			_serviceSearchName = GetServiceSearchName();

			// Runs before any UI is created, so a second instance waits or exits before it shows
			// anything.
			InitializeMutex();

			InitializeComponent();

			Title = TitleBuilder.GetTitle(ProductInfo.GetCurrent(), MainWindowStrings.ProgramName);

			System.Windows.Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			_refreshWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
			_refreshWorker.DoWork += refreshWorker_DoWork;
			// The worker's first UpdateStatus goes through Dispatcher.Invoke on this same UI
			// thread, so it cannot run until the constructor has returned and the view model and
			// tray icon exist.
			_refreshWorker.RunWorkerAsync();

			_serverStatusInfoViewModel = new ServerStatusInfoViewModel();
			ServerStatusInfoBlock.DataContext = _serverStatusInfoViewModel;

			_notifyIcon = new NotifyIcon
			{
				BalloonTipTitle = Localization.Strings.SystemTray.ToolTipHint,
				BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info,
				BalloonTipText = "",
				Text = "",
				Icon = Properties.Resources.CallevelGorizont,
				Visible = true
			};
			_notifyIcon.MouseClick += notifyIcon_MouseClick;
			InitContextMenu();

			StateChanged += OnStateChanged;

			issuesContainerViewModel.UseSmallStyle = true;
			issuesContainerViewModel.IsVisible = false;
			StatusInfoNotificationControl.DataContext = issuesContainerViewModel;

			SdkGui.InitializeStandartResources();
			// Only the tray icon is visible at start; DisableWindow shows the "getting data"
			// placeholder and hides the buttons until the first poll arrives.
			Hide();

			DisableWindow();
		}

		/// <summary>
		/// Releases only the mutex; the worker and the tray icon are shut down in Window_Closing.
		/// The _disposed flag makes repeated calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if(_disposed) return;
			_disposed = true;
			ReleaseMutex();			
		}

		/// <summary>
		/// While minimized, UpdateServerStateText updates only the cache, so restoring the window
		/// pushes the cached status here.
		/// </summary>
		private void OnStateChanged(object sender, EventArgs e)
		{
			Window window = (Window) sender;
			if (window == null || window.WindowState == WindowState.Minimized) return;
			_serverStatusInfoViewModel.UpdateStatus(_serverStatus, _cachedServerStatusText);
		}

		/// <summary>
		/// Always caches the text and status, but pushes them to the view model only when the
		/// window is not minimized.
		/// </summary>
		private void UpdateServerStateText(string serverStatusInfo, UiServerStatus serverStatus)
		{
			_cachedServerStatusText = serverStatusInfo;
			_serverStatus = serverStatus;

			if (this.WindowState == WindowState.Minimized) return;

			_serverStatusInfoViewModel.UpdateStatus(_serverStatus, _cachedServerStatusText);
		}

		/// <summary>
		/// Reads the first line of the service settings file. A missing file, an empty first line
		/// or any read error gives DefaultServiceName; errors are logged, not thrown.
		/// </summary>
		private string GetServiceSearchName()
		{
			string name = DefaultServiceName;
			try
			{
				string serviceSettingsFileName = Config.ServiceSettingsFilePath;
				if (File.Exists(serviceSettingsFileName))
				{
					using (StreamReader reader = new StreamReader(serviceSettingsFileName, Encoding.UTF8))
					{
						name = reader.ReadLine();
						if (string.IsNullOrEmpty(name))
						{
							name = DefaultServiceName;
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.Error(e);
			}

			return name;
		}

		/// <summary>
		/// Builds the tray menu: Show, a "-" separator, and Close. Close sets _canClose before
		/// calling Close so Window_Closing lets the window actually close.
		/// </summary>
		private void InitContextMenu()
		{
			ContextMenu contextMenu = new ContextMenu();
			MenuItem item = new MenuItem( MainWindowStrings.MenuItemShow );
			item.Click += (e, h) => ShowStatusWindow();
			contextMenu.MenuItems.Add(item);

			item = new MenuItem("-");
			contextMenu.MenuItems.Add(item);

			item = new MenuItem(MainWindowStrings.MenuItemClose);
			item.Click += (e, h) =>
			{
				if (GUIcommon.ConfirmDlg( MainWindowStrings.ConfirmDlgText ))
				{
					_canClose = true;
					Close();
				}
			};
			contextMenu.MenuItems.Add(item);

			_notifyIcon.ContextMenu = contextMenu;
		}

		/// <summary>
		/// Creates the named mutex without owning it and uses newCreated to detect another holder.
		/// If one exists, it retries up to MaxServerDownCounter times, 500 ms apart (about 5 s),
		/// and exits the process if the name is still taken. Any other exception is logged and
		/// startup continues.
		/// </summary>
		private void InitializeMutex()
		{
			try
			{
				bool newCreated;
				_mutex = new Mutex(false, "BelsaTia" + _serviceSearchName, out newCreated);
				if (!newCreated)
				{
					if (_mutex == null)
					{
						Log.Warning("mutex не проинициализировался, завершаем приложение.");
						_appTerminator.Terminate(0, "mutex didn't initialize, terminate the application");
						return;
					}
					try
					{
						Log.Info("mutex занят, производим ожидание.");
						for (int i = 0; i < MaxServerDownCounter; i++)
						{
							// Our own handle keeps the named kernel object alive, so it must be
							// closed before each retry; otherwise newCreated could never become
							// true, even after the other instance exits.
							ReleaseMutex();
							ThreadUtils.SleepSmart(500);
							
							_mutex = new Mutex(false, "BelsaTia" + _serviceSearchName, out newCreated);
							if(_mutex != null && newCreated) break;
						}
						if(_mutex != null && newCreated) Log.Info("mutex освободился, запускаем приложение.");
						else
						{
							Log.Warning("mutex не освободился, завершаем приложение.");
							Environment.Exit(0);
						}
					}
					catch (AbandonedMutexException)
					{
						Log.Warning("mutex освободился (ожидание закончилось вследствие освобождения семафора), запускаем приложение.");
					}
				}
				Log.Info("mutex свободен, запускаем приложение.");
			}
			catch (Exception e)
			{
				Log.Error(e, "Ошибка при проверке mutex, все равно запускаем приложение.");
			}
		}

		private void ReleaseMutex()
		{
			_mutex?.Dispose();
			_mutex = null;
		}

		void notifyIcon_MouseClick(object sender, MouseEventArgs e)
		{
			// Only left clicks open the window; right clicks are left to the NotifyIcon's context
			// menu.
			if ( e.Button != MouseButtons.Left ) return;

			ShowStatusWindow();
		}

		void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Log.Error(e.ExceptionObject as Exception);
		}

		void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			Log.Error(e.Exception);
            // Marking the exception handled keeps the UI thread alive after it is logged.
            e.Handled = true;
		}

		/// <summary>
		/// Resets the window to the placeholder state. Clearing _currentState means the next polled
		/// state is applied in full.
		/// </summary>
		private void DisableWindow()
		{
			UpdateServerStateText(MainWindowStrings.ProcessOfGettingData, UiServerStatus.Err);
			_notifyIcon.Text = _cachedServerStatusText;
			bStart.Visibility = Visibility.Hidden;
			bStop.Visibility = Visibility.Hidden;
			bUnblock.Visibility = Visibility.Hidden;

			_currentState = null;
		}

		/// <summary>
		/// Runs on the UI thread once per poll, called from the worker through Dispatcher.Invoke.
		/// </summary>
		void UpdateStatus(ServerState state)
		{
			// The flag is set either by UpdateServerState for a StopPending service, or below
			// after the server is killed.
			if (_skipOneUpdate)
			{
				_skipOneUpdate = false;
				return;
			}

			if (ReferenceEquals(_currentState, state)) return;
			_currentState = state;

			ServerInfo serverInfo = state.ServerInfo;
			StatusInfoNotificationStackPanel.Visibility = !state.IsRunning ? Visibility.Collapsed : Visibility.Visible;

			// Example: a server that never answers raises only the "without once" counter and is
			// killed on the 2161st such poll; one that answered earlier raises both counters and
			// is killed on the 121st.
			if (state.IsRunning && !state.IsAvailable)
			{
				if (state.WasAvailableAtleastOnce)
				{
					_notAvailableCounterWithOnceAvailable++;
				}
				_notAvailableCounterWithoutOnceAvailable++;
				if (_notAvailableCounterWithOnceAvailable > MaxNotAvailableCounterWithOnceAvailable 
					|| _notAvailableCounterWithoutOnceAvailable > MaxNotAvailableCounterWithoutOnceAvailable)
				{
					Log.Instance().LogInfo("%%% Производится сброс процесса сервера по причине долгого отсутствия доступа для клиентских подключений.");
					// All processes are killed first, then each is awaited for up to 60000 ms and
					// disposed.
					Process[] processes = _managedProcessService.GetProcessesByParams(new ManagedProcessParams(ServerConstants.ServerExeName));
					if (processes != null)
					{
						foreach (Process process in processes)
						{
							process.Kill();
						}
						foreach (Process process in processes)
						{
							process.WaitForExit(60000);
							process.Dispose();
						}
					}
					// The placeholder stays up for one extra poll, and both counters restart from
					// zero.
					DisableWindow();
					_skipOneUpdate = true;
					_notAvailableCounterWithOnceAvailable = 0;
					_notAvailableCounterWithoutOnceAvailable = 0;
					return;
				}
				UpdateServerStateText( MainWindowStrings.MsgServerNotAvailable, UiServerStatus.ServerStopped );
				_newBalloonText = _cachedServerStatusText;
				ShowBalloonIfTextChanged();
				return;
			}
			// A state that is available or not running breaks the unavailable streak.
			_notAvailableCounterWithOnceAvailable = 0;
			_notAvailableCounterWithoutOnceAvailable = 0;

			bStart.Visibility = state.IsRunning ? Visibility.Collapsed : Visibility.Visible;
			bStop.Visibility = state.IsRunning ? Visibility.Visible : Visibility.Collapsed;
			bUnblock.Visibility = Visibility.Hidden;
			if (!state.IsRunning)
			{
				// The text is only replaced when it changed, so repeated stopped polls leave the
				// view model untouched.
				if (_cachedServerStatusText != MainWindowStrings.ServerIsStopped)
				{
					UpdateServerStateText(MainWindowStrings.ServerIsStopped, UiServerStatus.ServerStopped);
					_newBalloonText = _cachedServerStatusText;
				}
			}
			else
			{
				string status = serverInfo.GetStatusInfo();
				string toolTip = serverInfo.GetToolTipWithLicense();
				// True when any diagnostic issue has a status other than Ok.
				var hasExistingIssues = _statusInfoSelfDiagnostics.GetAllIssues().Any(t => t.Status != IssueStatus.Ok);
				if (serverInfo.ServerState == ServerStates.Blocked && hasExistingIssues)
				{
					toolTip = Localization.Strings.GUI.SelfDiagnostics.ServerHasIssuesStatus;
				}
				// The unblock button appears only while archives are converting; the other paths
				// keep it hidden.
				if (serverInfo.ServerState == ServerStates.ArchiveConverting)
				{
					bUnblock.Visibility = Visibility.Visible;
				}
				// SetBallomText ignores empty text, so an empty tooltip keeps the previous balloon
				// text.
				SetBallomText(toolTip);

				// Ok needs a running, available server with a valid license and no open issues;
				// open issues give StatusWithSelfDiagnosticIssues; anything else gives
				// ErrDescription.
				var aus = state.IsRunning && state.IsAvailable && serverInfo.IsLicenseValid()
					? hasExistingIssues ? UiServerStatus.StatusWithSelfDiagnosticIssues : UiServerStatus.Ok
					: UiServerStatus.ErrDescription;

				UpdateServerStateText(status, aus);
			}

			SetConfiguratorButtonMode(state);
			ShowBalloonIfTextChanged();
		}

		/// <summary>
		/// With LicenseNotValid the configurator button is relabelled to install a license; a null
		/// ServerInfo keeps the run-configurator label.
		/// </summary>
		private void SetConfiguratorButtonMode(ServerState state)
		{
			var serverState = state.ServerInfo?.ServerState == ServerStates.LicenseNotValid;
			BConfiguratorTextBlock.Text = serverState ? MainWindowStrings.InstallLicence : MainWindowStrings.RunConfigurator;
			BConfigurator.ToolTip = serverState ? MainWindowStrings.InstallLicenceTooltip : MainWindowStrings.RunConfiguratorTooltip;
		}

		void SetBallomText(string balloonText)
		{
			if(string.IsNullOrEmpty(balloonText)) return;
			_newBalloonText = balloonText;
		}

		/// <summary>
		/// Shows the balloon for 1000 ms. While the status has diagnostic issues, the tray tooltip
		/// keeps its previous text.
		/// </summary>
		void ShowBalloonIfTextChanged()
		{
			if (_newBalloonText == _curBalloonText) return;

			_notifyIcon.BalloonTipText = _newBalloonText;
			_notifyIcon.ShowBalloonTip(1000);
			_curBalloonText = _newBalloonText;
			if (_serverStatus != UiServerStatus.StatusWithSelfDiagnosticIssues)
			{
				_notifyIcon.Text = _newBalloonText;
			}
		}

		/// <summary>
		/// Falls back to 8080 if reading the configuration throws.
		/// </summary>
		private static int GetServerPort()
		{
			try
			{
				return _singleServerConfigReader.GetServerPort();
			}
			catch (Exception e)
			{
				Log.Error(e, "Ошибка при загрузке серверной конфигурации.");
			}
			return 8080;
		}

		/// <summary>
		/// Because Dispatcher.Invoke waits for UpdateStatus to finish, polls never overlap. An
		/// exception ends only the current iteration: it is logged and the loop sleeps before
		/// trying again.
		/// </summary>
		void refreshWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				while (!_refreshWorker.CancellationPending)
				{
					try
					{
						ServerState state = UpdateServerState();
						  
						// Update the parent window's controls.
						Dispatcher.Invoke(new Action<ServerState>(UpdateStatus), SDKCommon.DefaultPluginDispatcherPriority, state);
						
						// Suspend this thread for a while.
						ThreadUtils.SleepSmart( AskInfoInterval );
					}
					catch (Exception ex)
					{
						Log.Error(ex);
						ThreadUtils.SleepSmart( AskInfoInterval );
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		/// <summary>
		/// Runs on the worker thread. The returned state stays not running unless the service
		/// exists and either the process is present or the service reports Running.
		/// </summary>
		private ServerState UpdateServerState()
		{
			ServerState state = new ServerState();

			bool hasOurProcess = IsHasOurProcess();
			if (!hasOurProcess)
			{
				state.IsRunning = false;
				if (!_isServerManuallyStopped)
				{
					_serverDownCounter++;
					// The counter is not reset here, so StartServer is called again on every later
					// poll until the server is seen running; the 11th consecutive missing poll is
					// the first to call it.
					if (_serverDownCounter > MaxServerDownCounter)
					{
						try
						{
							// StartServer touches UI elements through DisableWindow, so it must
							// run on the dispatcher; its rethrown exceptions arrive here and are
							// logged.
							Dispatcher.Invoke(new Action(StartServer), SDKCommon.DefaultPluginDispatcherPriority); // Just start
						}
						catch (Exception e)
						{
							Log.Error(e);
						}	
					}
				}
			}

			ServiceController controller = new ServiceController(_serviceSearchName);
			// HasServiceInSystem treats any exception from reading Status as "no such service";
			// the ServiceNotFound issue is raised again on each poll in that case.
			bool hasService = HasServiceInSystem(controller);

			if (!hasService)
			{
				_issueRaiser.RaiseIssue(new Issue(IssueCode.ServiceNotFound));
			}

			if (hasService && (hasOurProcess || controller.Status == ServiceControllerStatus.Running))
			{
				// A service that is stopping makes UpdateStatus drop the state returned by this
				// poll, because the flag is set before the worker dispatches it.
				if (controller.Status != ServiceControllerStatus.StopPending)
				{
					_isServerManuallyStopped = false;		
					_serverDownCounter = 0;
					state.IsRunning = true;
					state.IsAvailable = true;

					try
					{
						// A null reply marks the server unavailable. License and archive errors
						// keep IsAvailable true but substitute a ServerInfoEx that carries only
						// the error state.
						ServerInfo serverInfo = RequestExecutor.ExecuteSync(
							new ServerInfoRequest(EndpointFactory.MakeEndpoint("127.0.0.1", GetServerPort()))) as ServerInfo;
						state.ServerInfo = serverInfo;

						if (serverInfo == null)
						{
							state.IsAvailable = false;
						}
					}
					catch (ServerLicenseException)
					{
						state.ServerInfo = new ServerInfoEx { ServerState = ServerStates.LicenseNotValid };
					}
					catch (ServerArchiveFilesCorrupted)
					{
						state.ServerInfo = new ServerInfoEx {ServerState = ServerStates.ArchiveFilesCorrupted};
					}
					catch (ServerConnectionException)
					{
						state.IsAvailable = false;
					}
					catch (Exception e)
					{
						Log.Error(e);
						state.IsAvailable = false;
					}
				}
				else
				{
					_skipOneUpdate = true;
				}
			}

			// Sticky: true once any poll got an answer, carried forward through _currentState
			// until DisableWindow clears it.
			state.WasAvailableAtleastOnce = state.IsAvailable || (_currentState != null && _currentState.WasAvailableAtleastOnce);
			return state;
		}

		bool IsHasOurProcess()
		{
			// Only the count is used; each Process object is disposed before returning.
			Process[] processes = _managedProcessService.GetProcessesByParams(new ManagedProcessParams(ServerConstants.ServerExeName));
			bool result = processes != null && processes.Length > 0;

			if (processes != null)
			{
				foreach (Process process in processes)
				{
					process.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Without a confirmed close, the window is hidden and the close is cancelled. With one,
		/// the worker is asked to stop and the tray icon is removed.
		/// </summary>
		void Window_Closing(object sender, CancelEventArgs e)
		{
			if ( _canClose )
			{
				_refreshWorker.CancelAsync();
				_notifyIcon.Dispose();
			}
			else
			{
				Hide();
			}

			e.Cancel = !_canClose;
		}

		/// <summary>
		/// Runs on the UI thread. It stops the service, then polls every 100 ms, pumping WinForms
		/// messages, until no server process remains. Setting the manual-stop flag afterwards keeps
		/// the worker from restarting the server.
		/// </summary>
		void StopServer()
		{
			DisableWindow();
			ServiceController controller = new ServiceController(_serviceSearchName);
			if (controller.Status != ServiceControllerStatus.Stopped)
			{
				controller.Stop();
			}

			var processes = _managedProcessService.GetProcessesByParams(new ManagedProcessParams(ServerConstants.ServerExeName));
			while (processes != null && processes.Length > 0)
			{
				ThreadUtils.SleepSmart(100);
				Application.DoEvents();

				foreach (Process process in processes)
				{
					process.Dispose();
				}

				processes = _managedProcessService.GetProcessesByParams(new ManagedProcessParams(ServerConstants.ServerExeName)); // still alive
			}

			_isServerManuallyStopped = true;
		}

		/// <summary>
		/// Starts the service only if it is not already running. A failure raises
		/// ServiceStartFailed and is rethrown to the caller.
		/// </summary>
		void StartServer()
		{
			ServiceController controller = new ServiceController(_serviceSearchName);
			try
			{
				if (controller.Status != ServiceControllerStatus.Running)
				{
					controller.Start(); 
				}
				DisableWindow();
			}
			catch(Exception)
			{
				_issueRaiser.RaiseIssue(new Issue(IssueCode.ServiceStartFailed));
				throw;
			}
		}

		void bStart_Click(object sender, RoutedEventArgs e)
		{
			// Clearing the texts makes the next status raise a balloon even if its text equals the
			// previous one.
			_curBalloonText = string.Empty;
			_newBalloonText = string.Empty;
			_cachedServerStatusText = string.Empty;
			StartServer();
		}

		void bStop_Click(object sender, RoutedEventArgs e)
		{
			if (_currentState.ServerInfo == null)
			{
				Log.Instance().LogInfo( "Попытка остановить зависший сервер.");	
			}
			if (_currentState == null || !_currentState.IsRunning || _currentState.ServerInfo == null)
				return;

			// Servers in LicenseNotValid, ArchiveConverting or ArchiveFilesCorrupted are stopped
			// without asking for credentials; ArchiveConverting first gets an unblock request.
			int port = GetServerPort();
			if (_currentState.ServerInfo.ServerState == ServerStates.ArchiveConverting)
			{
				RequestExecutor.ExecuteNoResult( new UnblockServerRequest(EndpointFactory.MakeEndpoint("127.0.0.1", port)));
			}

			if (_currentState.ServerInfo.ServerState == ServerStates.LicenseNotValid 
				|| _currentState.ServerInfo.ServerState == ServerStates.ArchiveConverting
				|| _currentState.ServerInfo.ServerState == ServerStates.ArchiveFilesCorrupted)
			{
				StopServer();
				return;
			}

			
			var reqParams = EndpointFactory.MakeEndpoint("127.0.0.1", port);

			ICredentialsRequest credentialsRequest =
				new CredentialsRequest(Localization.Strings.Configurator.ConfigStorage.ServerNameClose,
					reqParams);

			// Any other server state needs successful authentication before StopServer runs; a
			// refused prompt leaves the server running.
			if (!_authenticationService.Authenticate(this, credentialsRequest,
				out Credentials curUserCredentials))
			{
				return;
			}

			StopServer();
		}

		/// <summary>
		/// Loads the user list from the local server with these credentials and succeeds only if
		/// the user is found and their group has CanShutdown. Each failure shows a message and
		/// returns false.
		/// </summary>
		public bool TryAuthorize(Credentials credentials)
		{
			try
			{
				User user = new ConfigProvider(EndpointFactory.MakeEndpoint("127.0.0.1", GetServerPort()), 
										credentials.GetAuthInfo()).GetSingleUserConfig(ClientsConfigPriority.Server)
										.FindUserByAuthInfo(credentials.GetAuthInfo());

				if (user == null || !user.Group.CanShutdown)
				{
					GUIcommon.ShowInfo(MainWindowStrings.CurrentUserCantShutdown);
					return false;
				}
				return true;
			}
			catch (ConfigProviderAuthException exception)
			{
				Log.Error( exception, "Обнаружена ошибка при авторизации");	
				GUIcommon.ShowInfo( Localization.Strings.Configurator.CamDiagnostic.ConnectionStatus.AuthorizedError );
				return false;
			}
			catch (ConfigProviderUserBlockedException)
			{
				GUIcommon.ShowInfo( Localization.Strings.ConfigStorage.Errors.UserBlocked );
				return false;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "21r4gtfrehgtrhtr");
				GUIcommon.ShowInfo(Localization.Strings.Configurator.ConfigStorage.ErrorCheckUser);
				return false;
			}
		}

		void bUnblock_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// ExecuteNoResult returns an exception instead of throwing one; it is rethrown so
				// the catch blocks below map it to a message. The button is hidden once the
				// request returns.
				Exception exc = RequestExecutor.ExecuteNoResult(new UnblockServerRequest(EndpointFactory.MakeEndpoint("127.0.0.1", GetServerPort())));
				bUnblock.Visibility = Visibility.Hidden;
				if (exc != null)
				{
					throw exc;
				}
				DisableWindow();
			}
			catch (ServerLicenseException)
			{
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgIncorrectLicense);
			}
			catch (ServerNotConfiguredException)
			{
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgNotConfigured);
			}
			catch (ServerNotAuthentificatedException)
			{
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgWrongAuthentificate);
			}
			catch (ServerAccessDeniedException)
			{
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgNotAuthorizated);
			}
			catch (ServerRequestErrorException exc)
			{
				GUIcommon.ShowInfo(exc.Message);
			}
			catch (ServerConnectionException)
			{
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgServerUnavailable);
			}
			catch (ServerArchiveFilesCorrupted)
			{
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgArchiveFilesCorrupted);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				GUIcommon.ShowInfo(Localization.Strings.Common.MsgServerUnavailable);
			}
		}
		void Window_Closed( object sender, EventArgs e )
		{
			// Closing the window ends the whole application.
			_appTerminator.Terminate( 0, string.Empty );
		}

		private static bool HasServiceInSystem(ServiceController serviceController)
		{
			bool hasService = true;
			try
			{
				ServiceControllerStatus status = serviceController.Status;
			}
			catch (Exception e)
			{
				Log.Error(e, "no service detected");
				hasService = false;
			}

			return hasService;
		}

		/// <summary>
		/// Brings an already running configurator to the front. Otherwise it hides this window and
		/// launches one, asking for license installation when the current state is LicenseNotValid,
		/// and shows the window again if the launch fails.
		/// </summary>
		private void BConfigurator_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// if configurator already running, just bring it on top
				if (GUIcommon.ActivateMainWindowOfProcess(Config.ConfiguratorExeName))
				{
					return;
				}

				Hide();

				int port = GetServerPort();

				var externalLauncher = new ExternalConfiguratorLauncher(_authenticationService);
				bool needInstallLicense = _currentState?.ServerInfo?.ServerState == ServerStates.LicenseNotValid;

				bool launchedSuccessfully =
					externalLauncher.TryStartConfigurator(port, needInstallLicense);
				if (!launchedSuccessfully)
				{
					ShowStatusWindow();
				}
			}
			catch (Exception exception)
			{
				Log.Error(exception, string.Empty);
			}
		}

		/// <summary>
		/// Both paths restore WindowState to Normal, which fires OnStateChanged and pushes the
		/// cached status to the view.
		/// </summary>
		private void ShowStatusWindow(bool activateWindow = false)
		{
			if(activateWindow)
			{
				Visibility = Visibility.Visible;
				Activate();
			}
			else
			{
				Show();
			}
			WindowState = WindowState.Normal;
		}

		private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			// Lets the user drag the window by clicking anywhere on it.
			DragMove();
		}

		private void HideWindow(object sender, RoutedEventArgs e)
		{
			Hide();
		}
	}
}
