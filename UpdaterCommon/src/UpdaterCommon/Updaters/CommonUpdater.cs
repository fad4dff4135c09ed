using System;
using System.IO;
using System.Windows.Forms;

namespace UpdaterCommon.Updaters
{
    /// <summary>
    /// Base of the server and client updaters: parses and checks the arguments, finds the installers beside the
    /// updater (AppPath) and runs them through the process service.
    /// </summary>
    public abstract class CommonUpdater
    {
        /// <summary>Directory.GetFiles patterns, not regular expressions.</summary>
        private const string PlayerInstallerNameRe = "*player installer*.exe";

        protected string ClientProcessName;
        protected string ServerIp;
        protected int Port;
        protected string Username;
        protected string PassHash;
        protected string UserType { get; private set; }

        /// <summary>Folder of the updater, where the installers of the update package lie.</summary>
        protected string AppPath;
        protected string ClientPath;

        protected IProcessService ProcessService { get; }

        protected CommonUpdater(string[] args, IProcessService processService)
        {
            ProcessService = processService;
            ParseCommandLineArgs(args);
            AppPath = Path.GetDirectoryName(Application.ExecutablePath);
        }

        public abstract void Update();

        protected static void WriteToLog(string str)
        {
            Logger.WriteToLog(str);
        }

        /// <summary>The one installer in AppPath that matches the pattern; none or several throw.</summary>
        protected string GetInstallerFilePath(string installerNameRe)
        {
            var fileNames = Directory.GetFiles(AppPath, installerNameRe);

            if (fileNames.Length == 0)
                throw new FileNotFoundException("Не найден файл инсталлятора " + installerNameRe);

            if (fileNames.Length > 1)
                throw new Exception("Слишком много exe файлов, непонятно какой запускать");

            return fileNames[0];
        }

        /// <summary>Runs the installer silently, with the given arguments after /verysilent; a failure throws.</summary>
        protected void StartInstaller(string installerNameRe, string arguments)
        {
            var installerFile = GetInstallerFilePath(installerNameRe);

            WriteToLog("Запускаем инсталлятор " + installerFile);

            if (!ProcessService.LaunchManagedProgram(installerFile, "/verysilent" + arguments, true))
            {
                throw new Exception("Ошибка. Инсталлятор не отработал. " + installerFile);
            }
            WriteToLog("Инсталлятор успешно отработал.");
        }

        protected void StartPlayerInstaller()
        {
            StartInstaller(PlayerInstallerNameRe, "");
        }

        private void ParseCommandLineArgs(string[] args)
        {
            // args[0] is the name of the run (mutex and log), so options are read from index 1.
            for (int i = 1; i < args.Length; i++)
            {
                if (i + 1 >= args.Length)
                    break;
                switch (args[i])
                {
                    case "-pname":
                        ClientProcessName = args[++i];
                        WriteToLog("-pname=" + ClientProcessName);
                        break;
                    case "-server":
                        ServerIp = args[++i];
                        WriteToLog("-server=" + ServerIp);
                        break;
                    case "-port":
                        // A value that is not a number gives 8080; without -port, Port stays 0.
                        if (!int.TryParse(args[++i], out Port))
                            Port = 8080;
                        WriteToLog("-port=" + Port);
                        break;
                    case "-user":
                        Username = args[++i];
                        WriteToLog("-user=" + Username);
                        break;
                    case "-pass":
                        PassHash = args[++i];
                        WriteToLog("-pass=***");
                        break;
                    case "-usertype":
                        UserType = args[++i];
                        WriteToLog("-usertype=" + UserType);
                        break;
                    case "-clientpath":
                        ClientPath = args[++i];
                        WriteToLog("-clientpath=" + ClientPath);
                        break;
                }
            }

            // -pname, -server, -user and -clientpath are required, and -pname must name a file in -clientpath.
            if (string.IsNullOrEmpty(ClientProcessName))
                throw new Exception("Не задан параметр -pname");
            if (string.IsNullOrEmpty(ServerIp))
                throw new Exception("Не задан параметр -server");
            if (string.IsNullOrEmpty(Username))
                throw new Exception("Не задан параметр -user");
            if (string.IsNullOrEmpty(ClientPath))
                throw new Exception("Не задан параметр -clientpath");
            if (!Directory.Exists(ClientPath))
                throw new Exception("Папка clientpath не существует: " + ClientPath);
            if (!File.Exists(Path.Combine(ClientPath, ClientProcessName)))
                throw new Exception("Не существует программы: " + ClientProcessName);
        }
    }
}
