/*
 * Updates the client in place from an installer found next to the updater. UpdateClient first
 * kills the processes reported for the client folder and stops if files there are still locked. It
 * then copies the folder to a backup and runs the client installer silently, restoring the backup
 * if the installer fails. The player installer runs afterward, and its failure is only logged.
 * Whatever happens, the finally block launches the client executable, adding an extra flag when
 * the update failed.
 */
using System;
using System.IO;

namespace ZendeBex.ClientUpdaters
{
    class ClientUpdater110 : Updater
    {
        /// <summary>
        /// Subfolder of the updater's own directory (AppPath) that receives the copy of the client
        /// folder.
        /// </summary>
        private const string BackupFolderName = "CallevelGorizontClientUpdaterBackup";

        public ClientUpdater110(string[] args) : base(args)
        {
        }

        private void CreateBackup()
        {
            var backupFolder = Path.Combine(AppPath, BackupFolderName);
            // CreateDirectory does nothing if the folder already exists, so a repeated run copies
            // into the existing backup folder.
            Directory.CreateDirectory(backupFolder);
            Program.CopyFolder(ClientPath, backupFolder);
        }

        private void RestoreBackup()
        {
            var backupFolder = Path.Combine(AppPath, BackupFolderName);
            // Copies back over ClientPath, so it relies on ClientPath still holding the folder
            // rather than the executable path that StartClient later stores there.
            Program.CopyFolder(backupFolder, ClientPath);
        }

        private void StartClientInstaller()
        {
            StartInstaller(Updater.ClientInstallerNameRe);
        }

        private void StartClient(bool unsuccessfullUpdate)
        {
            // Overwrites the shared static ClientPath with the full executable path, which is why
            // backup, restore and the lock check all run before this call.
            ClientPath = Path.Combine(ClientPath, ClientProcessName);

            if (!File.Exists(ClientPath))
            {
                throw new FileNotFoundException("Не существует исполняемого файла клиента: " + ClientPath);
            }

            // After an unsuccessful update the line ends with "-noautoupdate
            // -unsuccessfullUpdate". Otherwise it ends with "-noautoupdate " and a trailing space.
            // A null PassHash or UserType is formatted as empty text.
            var clientArgs = string.Format("-server {0} -port {1} -user \"{2}\" -ph {3} -usertype {4} -noautoupdate {5}",
                                           ServerIp, Port, Username, PassHash, UserType,
                                           unsuccessfullUpdate ? "-unsuccessfullUpdate" : "");

            WriteToLog("Пытаемся запустить клиента с параметрами: " +
                       (string.IsNullOrEmpty(PassHash) ? clientArgs : clientArgs.Replace(PassHash, "***")));

            if (!Program.LaunchProgramm(ClientPath, clientArgs))
            {
                throw new Exception("Ошибка. Не удалось запустить клиента.");
            }
        }

        public override void UpdateClient()
        {
            var unsuccessfullUpdate = false;
            try
            {
                try
                {
                    WriteToLog("Начинаем убийство процессов, запущенных из папки или подпапок клиента.");
                    KillProcesses();
                    WriteToLog("Акт убийства процессов успешно завершен.");
                    
                    // Обязательная задержка, для того чтобы все файлы попали в листинг
                    System.Threading.Thread.Sleep(2000);

                    WriteToLog(@"Начинаем проверку файлов на блокировку.");
                    // Runs only after the kill and the two-second pause. A locked file throws
                    // here, which skips the backup and the installer but still reaches the finally
                    // block that launches the client.
                    if (!Program.IsFolderContainsLockedFiles(ClientPath))
                    {
                        WriteToLog(@"Файлы текущей версии программы не заблокированы.");
                    }
                    else
                    {
                        throw new Exception(@"Файлы текущей версии программы заблокированы. Завершаем обновление.");
                    }

                    WriteToLog("Создаем бэкап.");
                    CreateBackup();
                    WriteToLog("Бэкап успешно создан.");

                    WriteToLog("Стартуем инсталлятор.");

                    try
                    {
                        StartClientInstaller();
                        WriteToLog("Инсталлятор успешно отработал.");
                    }
                    catch (Exception)
                    {
                        // The installer exception itself is written by the outer catch after the
                        // rethrow below.
                        WriteToLog("Инсталлятор не отработал. См. ошибку в логе ниже.");

                        WriteToLog("Восстанавливаем бэкап.");
                        try
                        {
                            RestoreBackup();
                            WriteToLog("Бэкап успешно восстановлен.");
                        }
                        catch (Exception e)
                        {
                            WriteToLog("Произошла ошибка при восстановлении бэкапа, клиент возможно не запустится. Необходима переустановка программы.\r\n" + e);
                        }

                        // Rethrows so the outer catch marks the update as unsuccessful; the player
                        // installer is skipped on this path.
                        throw;
                    }

                    try
                    {
                        WriteToLog("Запускаем инсталятор плеера.");
                        // Reached only when the client installer succeeded; a failure here does
                        // not mark the update as unsuccessful.
                        StartPlayerInstaller();
                    }
                    catch (Exception e)
                    {
                        WriteToLog("Не удалось установить плеер." + e);
                    }


                }
                catch (Exception e)
                {
                    WriteToLog(e.ToString());
                    // The flag is set before the rethrow, so the finally block launches the client
                    // with -unsuccessfullUpdate. The exception still reaches the caller after that
                    // launch.
                    unsuccessfullUpdate = true;
                    throw;
                }
            }
            finally
            {
                WriteToLog("Стартуем клиента.");
                // Runs on both success and failure. If it throws, its exception replaces any
                // exception already propagating from the try block.
                StartClient(unsuccessfullUpdate);
                WriteToLog("Успешно запустили клиента.");
            }
        }
    }
}
