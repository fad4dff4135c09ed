/*
 * Builds and runs the standalone client. Construct pulls dependencies from the service locator and
 * builds the tray menu, the info updater, NvrHelper, the inner AppBuilder, the status window and
 * GuardianHelper, storing them in fields. Run uses those fields, so Construct must run first. Run
 * shows the window and demo screens, runs the inner builder, starts the guardian and finally sets
 * _started. A before-release hook polls _started. Release tears the parts down, each in its own
 * try block where possible.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.Demo;
using Gardalor.UserActions;
using Gardalor.Util;
using DordeTec.Demo;
using Localization;


namespace DordeTec
{
	internal class StandaloneConstructor : IAppBuilder, IBuilderController
	{
		private IAuthorizator _authorizator;
		private NvrHelper _nvrHelper;
		private AppBuilder _serverBuilder;
		private GuardianHelper _guardianHelper;
		private readonly IMcLogger _logger = Logger.CreateLogger();
		private SystrayMenu _systrayMenu;
		private StandaloneInfoUpdater _standaloneInfoUpdater;
		private StandaloneWindow _standaloneWindow;
		private ClientSelfDiagnostics _clientSelfDiagnostics;
		private bool _started;
		private MobilePush _mobilePush;

		/// <summary>
		/// Reads _nvrHelper, which Construct assigns, so calling this before Construct throws
		/// NullReferenceException.
		/// </summary>
		public bool IsShellGardalor
		{
			get { return _nvrHelper.IsShellGardalor;  }
		}

		/// <summary>
		/// Конструирует отдельный сервер. Регистрируем всё, что надо запустить и деинициализировать.
		/// </summary>
		public void Construct(IServiceLocator serviceLocator)
		{
            CommandLineArgs commandLineArgs = CommandLineArgs.Create();
			
            var constructHolder = serviceLocator.GetBuilderByType<StandaloneConstructHolder>();
            var managedProcessService = constructHolder.ManagedProcessService;
			
            _authorizator = serviceLocator.GetBuilderByType<IAuthorizator>();
		    _mobilePush = serviceLocator.GetBuilderByType<MobilePush>();
		    var singleServerConfigReader = serviceLocator.GetBuilderByType<ISingleServerConfigReader>();
		    
			var videoChannelManager = serviceLocator.GetBuilderByType<IVideoChannelManager>();
			var appCommandLineArgs = serviceLocator.GetBuilderByType<AppCommandLineArgs>();
			var appTerminator = serviceLocator.GetBuilderByType<AppTerminator>();
			var channelsConfigReader = serviceLocator.GetBuilderByType<IChannelsConfigReader>();
			var selfDiagnostics = serviceLocator.GetBuilderByType<ISelfDiagnostics>();
			
            var serverReserving = serviceLocator.GetBuilderByType<IServerReserving>();
            
            var generalConfigParamsReader = serviceLocator.GetBuilderByType<IGeneralConfigParamsReader>();
            McAuthorization.SetDependencies(_authorizator, generalConfigParamsReader);
            _clientSelfDiagnostics = new ClientSelfDiagnostics();
            // VideoClient.Instance is dereferenced here, so the client instance must already exist
            // when Construct runs.
            _clientSelfDiagnostics.SetMessageResiver(VideoClient.Instance.ClientMessageLogger.MessageResiver);
            var issueRaiser = new IssueRaiser();
            _clientSelfDiagnostics.SetIssueRaiser(issueRaiser);
            var rootPaths = new ClientConfigRootPathProvider();
            var authHistoryController = new AuthHistoryController(new AuthHistoryPathProvider(rootPaths.ConfigPaths));
            // Encryption is initialized before the history controller is passed to
            // AuthenticationService, which then gets an already-initialized controller.
            authHistoryController.InitializeEncryption();
         
            AuthenticationService authenticationService = new AuthenticationService(authHistoryController, _clientSelfDiagnostics);
            VmsChainBuilder vmsChainBuilderByQuality = constructHolder.VmsChainBuilderByQuality;
			

			#region Presenters, VideoManager

			bool isNvrMode = commandLineArgs.NvrFlag;
			Application.Current.Dispatcher.Thread.Name = "Main";
		    // Set to true whatever NvrFlag says; only isNvrMode below varies with the command
		    // line.
		    VideoClient.IsNvrClient = true;

			_systrayMenu = new SystrayMenu();
			// The raw getter is wrapped in a caching layer and then in StandaloneInfoGetter;
			// StandaloneInfoUpdater polls through this chain on its one-second timer.
			var standaloneInfoGetter = 
				new StandaloneInfoGetter(new CachingServerInfoGetter(new ServerInfoGetter(singleServerConfigReader, videoChannelManager, appCommandLineArgs, constructHolder, serverReserving)));
			var serverTimerFactory = constructHolder.ServerTimerFactory;
			_standaloneInfoUpdater = new StandaloneInfoUpdater(serverTimerFactory, standaloneInfoGetter);
			// GuardianHelper later reads IsNvrMode from this helper, so the guardian mode follows
			// isNvrMode.
			_nvrHelper = new NvrHelper(isNvrMode, _standaloneInfoUpdater, appTerminator, _authorizator, vmsChainBuilderByQuality, authenticationService);
			
            _serverBuilder = new AppBuilder();
			_serverBuilder.Construct(serviceLocator);
			
			if (isNvrMode)
			{
				string startUpModePrefix = "Startup Mode NvrMode:=true\n";
				// With two arguments the message reads "CommandLine Args Length=2" followed by two
				// "commandLine arg:" entries, with no separator between them.
				startUpModePrefix += string.Format("CommandLine Args Length={0}\n", Environment.GetCommandLineArgs().Length);
				if (Environment.GetCommandLineArgs().Length > 0)
				{
					foreach (var commandLineArg in Environment.GetCommandLineArgs())
					{
						startUpModePrefix += string.Format("commandLine arg: {0}", commandLineArg);
					}
				}
				_logger.LogInfo(startUpModePrefix);
			}
			
			var autostarter = new ClientAutostarter(commandLineArgs);
			// Only a non-NVR start with the hide flag gives true; in NVR mode the flag is ignored
			// and the window is shown.
			bool onlyIcon = !isNvrMode && commandLineArgs.HideStandaloneStatusWindow;
			_standaloneWindow = new StandaloneWindow(onlyIcon, _nvrHelper, _systrayMenu, _standaloneInfoUpdater,
                _authorizator, channelsConfigReader, selfDiagnostics, autostarter, authenticationService, issueRaiser, appTerminator);
            
            Application.Current.MainWindow = _standaloneWindow;
			// Created last because it needs _nvrHelper and is only started later by Run.
			_guardianHelper = new GuardianHelper(_nvrHelper, appTerminator, managedProcessService);
			#endregion
		}

		/// <summary>
		/// Запускает сконструированный отдельный сервер.
		/// </summary>
		public void Run(AppTerminator appTerminator)
		{
            DemoSlidesPresenter demoSlidesPresenter = new DemoSlidesPresenter(_standaloneWindow, false);
               
            DemoInfoPresenter demoInfoPresenter = new DemoInfoPresenter(_standaloneWindow);
			
			// Registered before anything else starts, so a termination during Run still goes
			// through the wait on _started.
			appTerminator.RegisterBeforeRelease(OnAppTerminatorOnBeforeRelease);
			// Null-conditional call; Construct always assigns the field, so this is skipped only
			// if Run comes before Construct.
			_clientSelfDiagnostics?.Start();
			_standaloneWindow.Show();

			#region Demo and Licensing

			if (SystemMessageStore.IsDemoEnabled)
			{
				demoSlidesPresenter.ShowSlides();
				if (SystemMessageStore.IsDemonstratingLicenseEnabled() || SystemMessageStore.IsDemonstratingPersonsEnabled())
					demoInfoPresenter.ShowDemoInfo();
			}

			#endregion Demo and Licensing

			// The inner builder runs only after the window and any demo slides are shown.
			_serverBuilder.Run(appTerminator);
			KioskUIThread.OutOfMemoryReleaseAction = OutOfMemoryReleaseAction;
			
			if (!System.Diagnostics.Debugger.IsAttached)
			{
				// Start repeats this debugger check itself, so the guardian stays inactive under a
				// debugger either way.
				_guardianHelper.Start();
			}
			// Set only after every step above has succeeded; if one throws, the before-release
			// wait runs its full 20 s.
			_started = true;
		}

		/// <summary>
		/// Ожидание готовности сервера
		/// </summary>
		private void OnAppTerminatorOnBeforeRelease(int exitCode)
		{
			// Only a normal exit (code 0) waits; any other code returns at once.
			if (exitCode != 0)
			{
				return;
			}
			var sw = System.Diagnostics.Stopwatch.StartNew();
			// Polls every 500 ms for up to 20000 ms. If _started becomes true at 1.2 s, checks at
			// 0, 0.5 and 1.0 s fail and the check at 1.5 s breaks. If it never becomes true, the
			// loop gives up after about 20 s without error.
			while (sw.ElapsedMilliseconds < 20000)
			{
				if (_started)
				{
					break;
				}
				System.Threading.Thread.Sleep(500);
			}
			sw.Stop();
		}

		private void OutOfMemoryReleaseAction()
		{
			try{
				// Has its own try block, so a failure to record the memory state does not stop the
				// release below.
				VideoClient.Instance.Diag.SetStateCodeFail(ServerProblems.MemoryOut);
			}catch (Exception ex){ Logger.Static.LogException(ex);}

			try{
				ThreadUtils.SleepSmart(5000);
				// Runs 5000 ms after the failure state is set.
				Release();
			}
			catch (Exception ex){ Logger.Static.LogException(ex);}
		}

		/// <summary>
		/// Деинициализация клиента в конце жизни программы.
		/// </summary>
		public void Release()
		{
			try
			{
				// The window close is posted asynchronously, so it may run after the rest of
				// Release has finished.
				GUIcommon.BeginInvokeIfRequired(() =>
				{
					try{
						_standaloneWindow.CloseClientAndHide();
					}catch (Exception ex){ Logger.Static.LogException(ex, "kdoskdosako");}
				});

				try{
					_serverBuilder.Release();
				}catch (Exception ex){ Logger.Static.LogException(ex, "hn47yf847");}

                try
                {
                    // The empty using block only disposes the menu; a null field skips the Dispose
                    // call.
                    using (_systrayMenu)
                    {
                    }
                }
                catch (Exception ex)
                {
                    Logger.Static.LogException(ex, "hkasw438thasekj");
                }
			    // These three calls are outside any inner try, so an exception from the window's
			    // Dispose skips the last two; the outer catch logs it.
			    _standaloneWindow.Dispose();
			    _mobilePush.Dispose();
			    _clientSelfDiagnostics?.Dispose();
			}
			catch (Exception ex)
			{
				_logger.LogException(ex, "Application builder release fail.");
			}
		}

	    int[] IBuilderController.K2Arr1
	    {
	        // Forwards to the inner builder, so it throws NullReferenceException before Construct.
	        get { return _serverBuilder.K2Arr1; }
	    }

	    int[] IBuilderController.K2Arr2
	    {
	        get { return _serverBuilder.K2Arr2; }
	    }
	}
}
