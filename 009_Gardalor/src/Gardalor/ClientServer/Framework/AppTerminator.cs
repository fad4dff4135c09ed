using System;
using System.Diagnostics;
using System.Threading;
using Gardalor.PlatformDependent;

namespace Gardalor.ClientServer
{
    /// <summary>Ends the running program; the host that runs the program hands it to its server builder.</summary>
    public interface IAppTerminator
    {
        void TerminateApplication(int exitCode);
    }

    /// <summary>
    /// Ends or restarts the server program on a processor's demand. The host listens to TerminationRequested and
    /// stops; a restart starts the program anew first. SwitchWorkingFunction names what runs once the program
    /// has stopped (a machine restart, say).
    /// </summary>
    public class AppTerminator : IService, IAppTerminator
    {
        private Action _workingFunction;

        /// <summary>Raised with the exit code when the program is to end.</summary>
        public event Action<int> TerminationRequested;

        public void TerminateApplication(int exitCode)
        {
            Logger.LogInfo("The application terminates with code " + exitCode);
            var handler = TerminationRequested;
            if (handler != null)
                handler(exitCode);
            var work = Interlocked.Exchange(ref _workingFunction, null);
            if (work != null)
                work();
        }

        /// <summary>Ends the program after <paramref name="delaySeconds"/> seconds.</summary>
        public void Shutdown(int delaySeconds, string reason)
        {
            Logger.LogInfo("Shutdown requested: " + reason);
            RunDelayed(delaySeconds, () => TerminateApplication(0));
        }

        /// <summary>Starts the program anew and ends this one after <paramref name="delaySeconds"/> seconds.</summary>
        public void RestartApplicationWithDelay(int delaySeconds, string reason)
        {
            Logger.LogInfo("Restart requested: " + reason);
            RunDelayed(delaySeconds, () => Terminate(TerminationOptions.Restart));
        }

        public void SwitchWorkingFunction(Action workingFunction)
        {
            _workingFunction = workingFunction;
        }

        public void Terminate(TerminationOptions options)
        {
            if (options == TerminationOptions.Restart)
            {
                var self = Process.GetCurrentProcess().MainModule.FileName;
                Process.Start(self, string.Join(" ", Environment.GetCommandLineArgs(), 1, Environment.GetCommandLineArgs().Length - 1));
            }
            TerminateApplication(0);
        }

        private static void RunDelayed(int delaySeconds, Action action)
        {
            if (delaySeconds <= 0)
            {
                action();
                return;
            }
            new Timer(_ => action(), null, TimeSpan.FromSeconds(delaySeconds), TimeSpan.FromMilliseconds(-1));
        }
    }
}

namespace Gardalor.PlatformDependent
{
    /// <summary>How the program ends.</summary>
    public enum TerminationOptions
    {
        Exit,
        Restart,
    }
}
