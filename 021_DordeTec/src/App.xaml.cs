/*
 * Hosts the WPF entry points of the standalone server. Startup applies tablet workarounds and
 * styles, builds a GardalorServerApplication from StandaloneConstructor and StandaloneModule, and
 * starts it. It then runs command-line commands through StandaloneCommandExcecutor and hands
 * KillGuardianAndClient to UseInStandalone as an exit callback. Session shutdown and application
 * exit both call _app.Stop with code 0, and unhandled dispatcher exceptions are logged as fatal
 * and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Gardalor.FileSystem.GUI.Common;
using GUISDK;
using System.Windows.Threading;
using Gardalor.Server;
using Gardalor.Server.GUI;
using Gardalor.Server.Utils.InitializeServer;
using Common;
using Gardalor;
using Gardalor.Server.Client.GuardModule;
using Gardalor.GUI;
using Gardalor.GUI.Themes;
using Gardalor.Logging;
using Localization.Strings;
using Gardalor.Server.SelfDiagnostic;
using Gardalor.Server.ServerManager;
using Gardalor.Server.Statuses;
using MelneDor;

namespace DordeTec
{
	public partial class App
	{
		GardalorServerApplication _app;
		void ApplicationSessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			// Cancel is set for every reason, so a logoff is refused outright; only a system
			// shutdown goes on to stop the server.
			e.Cancel = true;

			if(e.ReasonSessionEnding!=ReasonSessionEnding.Shutdown)
				return;

			_app.Stop(0, $"{nameof(ApplicationSessionEnding)}");
		}

		void ApplicationStartup(object sender, StartupEventArgs e)
		{
			if (WinOsVersionHelper.IsWindows7orNewer() && !WinOsVersionHelper.IsWindows10orNewer())
			{
				WinOsVersionHelper.FixWpfTabletSupportProblems();
			}

			SensorScreenHelper.FixWpfTabletSupportProblems();

            GuiSdkStyleDictionary.ApplyTemplates(Current);
            var constructor = new StandaloneConstructor();
            _app = GardalorServerApplication.Create<StandaloneModule>(constructor, new ApplicationControllerCommandLineParameters(e.Args, true));

			_app.Start();

			CommandLineArgumentsManager.ProcessCommands(new StandaloneCommandExcecutor());

            _app.UseInStandalone(KillGuardianAndClient);
		}

	    void ApplicationExit(object sender, ExitEventArgs e)
	    {
            // _app is still null if startup threw before Create returned, hence the
            // null-conditional.
            _app?.Stop(0, $"{nameof(ApplicationExit)}");
        }

        private void KillGuardianAndClient(int exitCode)
        {
            // Exit code 12 takes its own path: no log line is written, only Server instances are
            // killed, and the Exit handler is detached at the end so ApplicationExit will not call
            // _app.Stop afterwards.
            if (exitCode != 12)
                Log.GetLogFor("Application").LogInfo("Exit App With Killing Guardian And Client");
                        
            var serverInstanceManager = GardalorServerApplication.Current.ServerInstanceManager;
            var allProcesses = serverInstanceManager.GetInstances(new InstanceQuery(InstanceKinds.Server)).ToList();
            if (exitCode != 12)
                allProcesses.AddRange(serverInstanceManager.GetInstances(new InstanceQuery(InstanceKinds.Client)));
                
            // Every instance is killed first and waited on afterwards; the waits run one after
            // another, so two processes that do not exit could block for up to 120 seconds.
            foreach (var process in allProcesses)
                process.Kill();
            foreach (var process in allProcesses)
            {
                if (!process.HasExited)
                    process.WaitForExit(60000); // Wait up to 1 minute
                process.Dispose();
            }
            if (exitCode == 12)
                GUIcommon.InvokeIfRequired(() => { this.Exit -= ApplicationExit; });

        }

		void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			Log.Fatal(string.Format("Необработанное исключение.\n{0}", e.Exception));
			// Marking the exception handled keeps the dispatcher running instead of ending the
			// process.
			e.Handled = true;
		}
	}
}
