/*
 * Updates the client in place with a rollback. It kills processes running from the client folder,
 * waits, and stops if files there are still locked. It then copies the folder to a backup under
 * AppPath, installs .NET 4.6.1, and runs the client installer into the same folder. If the
 * installer fails, the backup is copied back and the error is rethrown. The finally block always
 * starts the client again, with a failure flag when an error occurred. StartClient rewrites the
 * shared ClientPath, so it has to be the last step that touches it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ZendeBex.Utils;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace ZendeBex.Updaters
{
    public class ClientUpdater110 : CommonUpdater
    {
        /// <summary>
        /// CreateBackup and RestoreBackup both combine this name with AppPath, so they always refer
        /// to the same folder.
        /// </summary>
        const string BackupFolderName = "MelneDorClientUpdaterBackup";

        public ClientUpdater110(string[] args, IProcessService processService) : base(args, processService)
        {
        }

        private void CreateBackup()
        {
            // создаем папку для бэкапа
            string backupFolder = Path.Combine(AppPath, BackupFolderName);
            // CreateDirectory does nothing if the folder already exists, so a repeated update
            // reuses it.
            Directory.CreateDirectory(backupFolder);

            //копируем текущую версию программы в папку для бэкапа
            FileUtils.CopyFolder(ClientPath, backupFolder);
        }

        private void RestoreBackup()
        {
            //папка для бэкапа
            string backupFolder = Path.Combine(AppPath, BackupFolderName);

            //возвращаем бэкап в папку клиента
            FileUtils.CopyFolder(backupFolder, ClientPath);
        }

        private void StartClientInstaller()
        {
            // The client folder is given as the installer's /DIR value, quoted so a path with
            // spaces stays one argument.
            string arguments = $" /DIR=\"{ClientPath}\"";
            StartInstaller("*client *installer*.exe", arguments);
        }

        private void StartClient(bool unsuccessfullUpdate)
        {
            //новый клиент
            ClientPath = Path.Combine(ClientPath, ClientProcessName);
            if (!File.Exists(ClientPath))
                throw new FileNotFoundException("Не существует исполняемого файла клиента: " + ClientPath);

            // The client receives the real password hash, while logArguments puts *** in its place
            // for the log. The -unsuccessfullUpdate switch is added only when the flag is true.
            string arguments =
                $"-server {ServerIp} -port {Port} -user \"{Username}\" -ph {PassHash} -usertype {UserType} -noautoupdate {(unsuccessfullUpdate ? "-unsuccessfullUpdate" : "")}";
            string logArguments =
                $"-server {ServerIp} -port {Port} -user \"{Username}\" -ph *** -usertype {UserType} -noautoupdate {(unsuccessfullUpdate ? "-unsuccessfullUpdate" : "")}";
            WriteToLog("Пытаемся запустить клиента с параметрами: " + logArguments);
            // A false result from the process service is turned into an exception.
            if (!ProcessService.LaunchManagedProgram(ClientPath, arguments, false))
            {
                throw new Exception("Ошибка. Не удалось запустить клиента.");
            }
        }

        public override void Update()
        {
            // errorOccured stays false on the normal return, so the client starts without the
            // failure switch. The outer catch sets it to true before rethrowing.
            bool errorOccured = false;

            try
            {
                WriteToLog("Начинаем убийство процессов, запущенных из папки или подпапок клиента. Версия апдейтера.");
                KillProcesses();
                WriteToLog("Акт убийства процессов успешно завершен.");

                //задержка нужна для того чтобы файловая система успела открыть хенлы на файлы однозначно
                Thread.Sleep(2000);

                WriteToLog("Начинаем проверку файлов на блокировку.");
                //проверка на блокировку запущенными процессами
                if (!FileUtils.IsFolderContainsLockedFiles(ClientPath))
                {
                    WriteToLog("Файлы текущей версии программы не заблокированы.");
                }
                else
                {
                    throw new Exception("Файлы текущей версии программы заблокированы. Завершаем обновление.");
                }

                // создаем бэкап
                WriteToLog("Создаем бэкап.");
                // The backup must exist before the installer writes into ClientPath, because the
                // restore below copies from it.
                CreateBackup();
                WriteToLog("Бэкап успешно создан.");

                WriteToLog("Проверяем установку Net 4.6.1.");

                try
                {
                    NetInstaller.CheckAndInstallNet461(ProcessService, AppPath);
                    WriteToLog("Проверка установки Net успешно завершена.");
                }
                catch (Exception ex)
                {
                    WriteToLog(ex.ToString());
                    WriteToLog("Продолжаем процесс обновления все равно. Инсталятор .net может вернуть exit код != 0, если .net уже была установлена.");
                }

                // запускаем инсталлятор
                WriteToLog("Стартуем инсталлятор.");
                try
                {
                    StartClientInstaller();
                    WriteToLog("Инсталлятор успешно отработал.");
                }
                catch (Exception)
                {
                    WriteToLog("Инсталлятор не отработал. См. ошибку в логе ниже.");
                    WriteToLog("Восстанавливаем бэкап.");
                    try
                    {
                        RestoreBackup();
                        WriteToLog("Бэкап успешно восстановлен.");
                    }
                    catch (Exception ex)
                    {
                        WriteToLog($"Произошла ошибка при восстановлении бэкапа, клиент возможно не запустится. Необходима переустановка программы.{Environment.NewLine}{ex}");
                    }

                    // After the restore attempt, the installer's exception is rethrown, so the
                    // outer catch logs it and marks the update as failed.
                    throw;
                }

                try
                {
                    WriteToLog("Запускаем инсталятор плеера.");
                    // A player installer failure is only logged and does not count as an update
                    // error.
                    StartPlayerInstaller();
                }
                catch (Exception e)
                {
                    WriteToLog($"Не удалось установить плеер.{e}");
                }
                // Returning from inside try still runs the finally, which starts the updated
                // client.
                return;
            }
            catch (Exception ex)
            {
                WriteToLog(ex.ToString());
                errorOccured = true;
                throw;
            }
            finally
            {
                WriteToLog("Стартуем клиента.");
                StartClient(errorOccured);

                WriteToLog("Успешно запустили клиента.");
            }
        }

        /// <summary>
        /// Each matching process is killed and waited on for up to 60 s. The first process that
        /// cannot be killed rethrows and ends the loop, so the processes after it keep running.
        /// </summary>
        private void KillProcesses()
        {
            // получаем список процессов запущенных из папки клиента
            var processes = GetProcessesForCustomFolder(ClientPath);

            if (processes.Length == 0)
            {
                WriteToLog("Ни один процесс не запущен из папки клиента.");
                return;
            }

            //получаем строку с названиями всех процессов
            var procsStr = "";
            // The names are joined as "a; b; ", with a trailing separator.
            Array.ForEach(processes, p => procsStr += p.ProcessName + "; ");
            WriteToLog("Получили список всех процессов запущенных из папки установки клиента: " + procsStr);

            //убиваем каждый из процессов
            foreach (var process in processes)
            {
                string name = process.ProcessName;
                try
                {
                    process.Kill();
                    process.WaitForExit(60000);
                    WriteToLog("Убили " + name);
                }
                catch (Exception ex)
                {
                    WriteToLog(
                        "Ошибка. Не удалось убить процесс " +
                        name +
                        "." +
                        Environment.NewLine +
                        ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// A process matches when the lowercased folder of its main module contains the lowercased
        /// checkFolder, so processes in subfolders match too; with C:\App, a process in
        /// C:\App\Tools is included. Processes that do not match, or whose module cannot be read,
        /// are disposed. The matches are returned undisposed. If listing the processes fails, the
        /// result is empty.
        /// </summary>
        private static Process[] GetProcessesForCustomFolder(string checkFolder)
        {
            var res = new System.Collections.Generic.List<Process>();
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
                            if (procFilePath != null && procFilePath.ToLowerInvariant().IndexOf(checkFolder.ToLowerInvariant(), StringComparison.Ordinal) >= 0)
                            {
                                //если запущен из целевого каталога - добавляем процесс в список найденных
                                res.Add(p);
                            }
                            else
                            {
                                p.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteToLog("Ошибка при обработке процесса: " + p.Id + ". " + ex.Message);
                            p.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Ошибка при получении всех процессов, запущенных в папке. uh4e78e48iaw " + ex.Message);
            }
            return res.ToArray();
        }
    }
}
