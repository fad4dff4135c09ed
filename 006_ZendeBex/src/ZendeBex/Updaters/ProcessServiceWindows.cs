/*
 * Windows implementation of the process service. It finds processes by exact folder or by name
 * fragment, and starts programs hidden, treating exit code 0 as success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UpdaterCommon;

namespace ZendeBex.Updaters
{
    public class ProcessServiceWindows : IProcessService
    {
        /// <summary>
        /// The match is an exact, case-insensitive comparison with the folder of the main module,
        /// so processes in subfolders are excluded. Unreadable processes are logged and skipped,
        /// matches are returned undisposed, and a listing failure gives an empty array.
        /// </summary>
        public Process[] GetProcessesByPath(string searchPath)
        {
            var res = new List<Process>();

            try
            {
                var procs = Process.GetProcesses();
                if (procs.Length != 0)
                {
                    foreach (var p in procs)
                    {
                        try
                        {
                            var procFilePath = Path.GetDirectoryName(p.MainModule.FileName);
                            if (procFilePath != null && string.Equals(procFilePath, searchPath, StringComparison.InvariantCultureIgnoreCase))
                            {
                                res.Add(p);
                            }
                            else
                            {
                                p.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteToLog("Ошибка при обработке процесса: " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Ошибка при обработке процессов: " + ex.Message);
            }
            return res.ToArray();
        }

        public bool LaunchManagedProgram(string pname, string pargs, bool waitExit)
        {
            // This overload waits at most 60000 ms when waitExit is true.
            return LaunchManagedProgram(pname, pargs, waitExit, 60000);
        }

        public bool LaunchManagedProgram(string pname, string pargs, bool waitExit, int timeOut)
        {
            // Any nonzero code, including -1 for a launch error, counts as failure.
            return LaunchProgram(pname, pargs, waitExit, timeOut) == 0;
        }

        /// <summary>
        /// When waiting, a timeout kills the process, waits up to 60 s more, and returns its exit
        /// code. Without waiting, it returns 0 unless the process has already exited. Any exception
        /// is logged and returns -1.
        /// </summary>
        public int LaunchProgram(string pname, string pargs, bool waitExit, int timeOut)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = pname;
                    p.StartInfo.Arguments = pargs;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();

                    if (waitExit)
                    {
                        if (!p.WaitForExit(timeOut))
                        {
                            p.Kill();
                            p.WaitForExit(60000);
                        }

                        return p.ExitCode;
                    }

                    return p.HasExited ? p.ExitCode : 0;

                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(string.Format("Ошибка при запуске программы ({0} {1}): {2}",
                    pname, pargs, ex.Message));
                return -1;
            }
        }

        /// <summary>
        /// Names are matched by case-sensitive substring. With template "Client" and exclude
        /// "Updater", "MelneDorClient" matches but "MelneDorClientUpdater" does not. The current
        /// process is dropped by an exact name match.
        /// </summary>
        public Process[] GetProcessesByNameTemplate(string nameTemplate, string excludeProcessNameTemplate)
        {
            var allProcesses = Process.GetProcesses();
            var currentProcessName = Process.GetCurrentProcess().ProcessName;

            return allProcesses.Where(process =>
            {
                try
                {
                    return process.ProcessName.Contains(nameTemplate)
                           && process.ProcessName != currentProcessName
                           && !process.ProcessName.Contains(excludeProcessNameTemplate);
                }
                catch (InvalidOperationException)
                {
                    // Under Mono the name is read only here, and a process that ended after the listing throws.
                    return false;
                }
            }).ToArray();
        }
    }
}
