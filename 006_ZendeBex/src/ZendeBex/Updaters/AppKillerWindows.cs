/*
 * Stops the branded server service, then forcibly ends running processes whose names match the
 * brand, sparing installer processes. It can also schedule the updater to run again after a forced
 * reboot. Process lookup, launching and killing all go through the injected IProcessService.
 */
using System;
using System.Linq;
using System.Threading;
using CommonTools.RegistryKey;
using ZendeBex.CentralServerUpdate;
using ZendeBex.Utils;
using UpdaterCommon;
using Logger = UpdaterCommon.Logger;

namespace ZendeBex.Updaters
{
    internal class AppKillerWindows : IAppKiller
    {
        private readonly IProcessService _processService;

        /// <summary>
        /// Used as the pass limit in the kill loop; each pass waits about one second, so the
        /// default of 180 gives roughly three minutes.
        /// </summary>
        public int SecondsForKillingProcesses { get; set; } = 180;


        public AppKillerWindows(IProcessService processService)
        {
            _processService = processService;
        }

        public bool KillAll()
        {
            var serviceName = string.Format(@"{0}Server", SysPaths.Brand);
            Logger.WriteToLog(string.Format("Стопаем службу {0}", serviceName));
            // The result of sc is ignored; only the process-kill step decides the return value.
            _processService.LaunchManagedProgram("sc", string.Format("stop {0}", serviceName), true);
            return KillAllProcessesByNameTemplate(SysPaths.Brand, "Installer");
        }

        public void RebootMachine(string cmdArgs)
        {
            Logger.WriteToLog("Перезагружаем машину.");

            // Записываем запускной файл в автоподзагружаемые данные машины
            var arg = string.Format(@"{0} {1}", SysPaths.ExecutablePathWithName, cmdArgs);
            // RunOnce makes Windows run the written command once at the next logon and then remove
            // the value; cmdArgs is appended so the updater restarts with the same arguments. The
            // write uses the 32-bit registry view.
            WinRegistryHelper.WriteHklm32RegKeyValue(RegistryKeyUtil.GetSoftwareKey(@"Microsoft\Windows\CurrentVersion\RunOnce"), "ZendeBex", arg);
            Logger.WriteToLog(string.Format(@"RunOnceData = '{0}'", arg));

            // -r -t 0 -f restarts at once and forces applications to close; afterwards this thread
            // waits five seconds before returning.
            _processService.LaunchProgram("shutdown", "-r -t 0 -f", true, 60000);
            Thread.Sleep(5000);
        }

        /// <summary>
        /// Универсальный метод остановки работающих процессов обновляемой системы.
        /// </summary>
        /// <param name="processNameTemplate"></param>
        /// <param name="noKillProcessNameTemplate">Имя процессов, которые не должны останавливаться (например души всех инсталляторов)</param>
        /// <returns></returns>
        private bool KillAllProcessesByNameTemplate(string processNameTemplate, string noKillProcessNameTemplate)
        {
            var attemption = 0;
            var maxAttemptions = SecondsForKillingProcesses;
            var processes = _processService.GetProcessesByNameTemplate(processNameTemplate, noKillProcessNameTemplate);

            // крутимся, пока есть работающие процессы
            while (processes != null && processes.Length > 0)
            {
                if (processes.Length > 0)
                {
                    foreach (var process in processes)
                    {
                        Logger.WriteToLog(string.Format("Обнаружено работающее приложение ({0} Id - {1}). Производим ожидание 1 секунду.", process.ProcessName, process.Id));
                        // A process can exit between the lookup and Kill, or Kill can be refused;
                        // such exceptions are ignored, and any survivor is found again by the next
                        // lookup.
                        try
                        {
                            if (!process.HasExited)
                                process.Kill();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Thread.Sleep(250);
                    Thread.Sleep(250);
                    Thread.Sleep(250);
                    Thread.Sleep(250);
                }
                processes = _processService.GetProcessesByNameTemplate(processNameTemplate, noKillProcessNameTemplate);
                attemption++;
                // With the default of 180, the counter reaches 181 after the 181st pass and the
                // loop ends.
                if (attemption > maxAttemptions)
                {
                    break;
                }
            }
            // A fresh lookup decides the result, so true means no matching process remained,
            // whether the loop emptied the list or ran out of passes.
            return !_processService.GetProcessesByNameTemplate(processNameTemplate, noKillProcessNameTemplate).Any();
        }
    }
}
