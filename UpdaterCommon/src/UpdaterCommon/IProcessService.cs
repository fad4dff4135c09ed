using System.Diagnostics;

namespace UpdaterCommon
{
    /// <summary>
    /// Finds, starts and waits for the processes of an update (installers, services, the updated programs).
    /// </summary>
    public interface IProcessService
    {
        /// <summary>Processes whose executable lies directly in the given folder.</summary>
        Process[] GetProcessesByPath(string searchPath);

        /// <summary>True when the program exits with 0 (or, without waiting, is still running).</summary>
        bool LaunchManagedProgram(string pname, string pargs, bool waitExit);

        bool LaunchManagedProgram(string pname, string pargs, bool waitExit, int timeOut);

        /// <summary>The program's exit code, or -1 when it could not be started.</summary>
        int LaunchProgram(string pname, string pargs, bool waitExit, int timeOut);

        /// <summary>Processes whose name holds nameTemplate and not excludeProcessNameTemplate, this one left out.</summary>
        Process[] GetProcessesByNameTemplate(string nameTemplate, string excludeProcessNameTemplate);
    }
}
