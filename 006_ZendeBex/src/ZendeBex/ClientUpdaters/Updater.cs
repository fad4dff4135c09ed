/*
 * Base class for the updaters that CreateUpdater selects from command-line flags. The constructor
 * parses and validates the client arguments into fields, then stores the executable's folder in
 * the static AppPath, where installers are searched for by wildcard file pattern. Subclasses
 * implement UpdateClient and share the helpers that kill processes running from the client folder
 * and run installers silently. Every step is written through Logger.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZendeBex.Utils;

namespace ZendeBex.ClientUpdaters
{
    public abstract class Updater
    {
        /// <summary>
        /// These are Directory.GetFiles wildcard patterns, not regular expressions; "*client
        /// *installer*.exe" matches a name such as "Foo client installer.exe".
        /// </summary>
        protected const string ClientInstallerNameRe = "*client *installer*.exe";
        protected const string ServerInstallerNameRe = "*server *installer*.exe";
        private const string PlayerInstallerNameRe = "*player installer*.exe";
        
        protected string ClientProcessName;
        protected string ServerIp;
        protected int Port;
        protected string Username;
        protected string PassHash;
        protected string UserType { get; private set; }

        /// <summary>
        /// AppPath and ClientPath are static, so all Updater instances read and write the same two
        /// values, and the most recently constructed instance sets them.
        /// </summary>
        protected static string AppPath;
        protected static string ClientPath;

        protected Updater(string[] args)
        {
            // Parsing runs first and throws on missing or invalid arguments, so AppPath is only
            // set after the argument set has passed validation.
            ParseCommandLineArgs(args);
            AppPath = Path.GetDirectoryName(Application.ExecutablePath);
        }

        public abstract void UpdateClient();

        /// <summary>
        /// "-serverupdate" is checked before "-version", so a list containing both produces a
        /// ServerUpdater. Only ClientUpdater109 receives the mutex.
        /// </summary>
        public static Updater CreateUpdater(string[] args, Mutex mutex)
        {
            if (args.Contains("-serverupdate"))
                return new ServerUpdater(args);

            if (args.Contains("-version"))
                return new ClientUpdater110(args);

            return new ClientUpdater109(args, mutex);
        }

        protected static string GetInstallerFilePath(string installerNameRe)
        {
            // AppPath is an absolute directory, so GetFiles returns absolute paths, and
            // Path.Combine below then returns the match unchanged.
            var fileNames = Directory.GetFiles(AppPath, installerNameRe);

            // Exactly one match is accepted. No match throws FileNotFoundException, and two or
            // more matches throw a plain Exception.
            if (fileNames == null || fileNames.Length == 0)
                throw new FileNotFoundException("Не найден файл инсталлятора");

            if (fileNames.Length > 1)
                throw new Exception("Слишком много exe файлов, непонятно какой запускать");

            var installerPath = Path.Combine(AppPath, fileNames[0]);

            return installerPath;
        }

        protected static void WriteToLog(string str)
        {
            Logger.WriteToLog(str);
        }

        private void ParseCommandLineArgs(string[] args)
        {
            // Scanning starts at index 1, so args[0] is never read as a flag. Each recognised flag
            // consumes the next element as its value. A flag in the last position gets no value,
            // and unrecognised elements are skipped.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "-pname")
                {
                    i++;
                    if (i < args.Length)
                    {
                        ClientProcessName = args[i];

                        WriteToLog("-pname=" + ClientProcessName);
                    }
                }
                else if (args[i] == "-server")
                {
                    i++;
                    if (i < args.Length)
                    {
                        ServerIp = args[i];

                        WriteToLog("-server=" + ServerIp);
                    }
                }
                else if (args[i] == "-port")
                {
                    i++;
                    if (i < args.Length)
                    {
                        // A present but non-numeric value falls back to 8080; for example "-port
                        // abc" gives 8080. When -port is absent, Port keeps its default of 0.
                        if (!Int32.TryParse(args[i], out Port))
                            Port = 8080;

                        WriteToLog("-port=" + Port);
                    }
                }
                else if (args[i] == "-user")
                {
                    i++;
                    if (i < args.Length)
                    {
                        Username = args[i];

                        WriteToLog("-user=" + Username);
                    }
                }
                else if (args[i] == "-pass")
                {
                    i++;
                    if (i < args.Length)
                    {
                        PassHash = args[i];

                        // Only a placeholder is logged, never the password hash itself.
                        WriteToLog("-pass=***");
                    }
                }
                else if (args[i] == "-usertype")
                {
                    i++;
                    if (i < args.Length)
                    {
                        UserType = args[i];

                        WriteToLog("-usertype=" + UserType);
                    }
                }
                else if (args[i] == "-clientpath")
                {
                    i++;
                    if (i < args.Length)
                    {
                        ClientPath = args[i];

                        WriteToLog("-clientpath=" + ClientPath);
                    }
                }
            }

            // -pname, -server, -user and -clientpath are required, while -port, -pass and
            // -usertype may be left unset.
            if (String.IsNullOrEmpty(ClientProcessName))
            {
                throw new Exception("Не задан параметр -pname");
            }

            if (String.IsNullOrEmpty(ServerIp))
            {
                throw new Exception("Не задан параметр -server");
            }

            if (String.IsNullOrEmpty(Username))
            {
                throw new Exception("Не задан параметр -user");
            }

            if (String.IsNullOrEmpty(ClientPath))
            {
                throw new Exception("Не задан параметр -clientpath");
            }

            if (!Directory.Exists(ClientPath))
            {
                throw new Exception("Папка clientpath не существует: " + ClientPath);
            }

            // The client executable must exist inside ClientPath at construction time, so later
            // steps can start from that file.
            var clientExe = Path.Combine(ClientPath, ClientProcessName);

            if (!File.Exists(clientExe))
            {
                throw new Exception("Не существует программы: " + ClientProcessName);
            }
        }

        protected void KillProcesses()
        {
            // Whatever the helper returns for ClientPath is the set of processes to stop; an empty
            // array ends the method with only a log line.
            var procs = Program.GetProcessesForCustomFolder(ClientPath);

            if (procs.Length == 0)
            {
                WriteToLog("Ни один процесс не запущен из папки клиента.");
                return;
            }

            var procsStr = "";
            // Builds a single log line such as "a; b; " from the process names.
            Array.ForEach(procs, p => procsStr += p.ProcessName + "; ");
            WriteToLog("Получили список всех процессов запущенных из папки установки клиента: " + procsStr);

            foreach (var proc in procs)
            {
                var procName = proc.ProcessName;

                try
                {
                    // After Kill, each process is waited on for up to 60 seconds, and the result
                    // of the wait is not checked. The first failure is logged and rethrown, so any
                    // processes later in the array keep running.
                    proc.Kill();
                    proc.WaitForExit(60 * 1000);

                    WriteToLog("Убили " + procName);

                }
                catch (Exception e)
                {
                    WriteToLog("Ошибка. Не удалось убить процесс " + procName + ".\r\n" + e.Message);
                    throw;
                }
            }
        }

        protected void StartPlayerInstaller()
        {
            StartInstaller(PlayerInstallerNameRe);
        }

        /// <summary>
        /// Runs the installer with "/verysilent"; a false result from LaunchProgramm is turned into
        /// an exception that names the installer file.
        /// </summary>
        protected static void StartInstaller(string installerNameRe)
        {
            var installerFile = GetInstallerFilePath(installerNameRe);
                
            WriteToLog("Запускаем инсталлятор.");
            
            if (Program.LaunchProgramm(installerFile, "/verysilent", true))
            {
                WriteToLog("Инсталлятор успешно отработал.");
            }
            else
            {
                throw new Exception("Ошибка. Инсталлятор не отработал. " + installerFile);
            }
        }
    }
}
