using System;
using System.IO;
using System.Linq;
using ZendeBex.CentralServerUpdate;
using ZendeBex.Updaters;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace ZendeBex
{
    public static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Logger.WriteToLog("Трансформируем аргументы: " + string.Join(" ", args));

            // Arguments are parsed again from the raw command line so quoted values with spaces
            // stay whole.
            args = ParseArgs(Environment.CommandLine);

            Logger.WriteToLog("Получили: " + string.Join(" ", args));

            try
            {
                if (args == null || args.Length == 0)
                    throw new ArgumentException("args");

                // The mutex name is the first argument, except in nvr mode where an empty name is
                // passed.
                MutexHelper.CheckMutex(args.Contains("-nvrmode") ? string.Empty : args[0]);

                Logger.Initialize(args[0]);
                Logger.WriteToLog("Запуск обновления");

                Logger.WriteToLog("Все параметры: " + string.Join(" ", args));
                Logger.WriteToLog("Первый параметр: " + args[0]);

                var processService = new ProcessServiceWindows();

            runMode:
                if (args.Contains("-nvrmode"))
                {
                    Logger.WriteToLog("Уходим в ветку обновления nvr");
                    return new NvrServerUpdaterWindows(args, processService).UpdateNvrServer();
                }

                // Mode order matters: nvr comes first, then central update, then server or client;
                // the first match ends the run.
                var casWorker = CasWorkersFactory.Create(args);
                if (casWorker != null)
                {
                    Logger.WriteToLog("Уходим в ветку централизованного обновления серверов");
                    var updResult = casWorker.Run();
                    if (updResult != (int)ErrorCodes.ExitCode.Ok)
                    {
                        Logger.WriteToLog(string.Format("FAILED! ЦАС завершилось с ошибкой. Код ошибки - {0}", updResult));
                    }
                    else
                    {
                        Logger.WriteToLog("SUCCESS! ЦАС завершено успешно");
                    }
                    // The exit code is also saved to a file so the central update side can read
                    // the result after this process ends.
                    File.WriteAllText(SysPaths.UpdaterExitCodeFilePath, updResult.ToString());
                    return updResult;
                }

                var updater = CreateUpdater(args);
                if (updater != null)
                {
                    updater.Update();
                    return (int)ErrorCodes.ExitCode.Ok;
                }

                //работа через внешний файл аргументов
                for (var i = 0; i < args.Length; i++)
                {
                    if (args[i] != "-externalargs") continue;
                    //читаем внешний файл аргументов
                    i++;
                    if (i >= args.Length) break;
                    var exargs = ReadExternalArgs(args[i]);
                    if (exargs == null) break;
                    // The arguments of the file (one a line) replace those of the command line, and the modes are
                    // tried again with them.
                    args = exargs;
                    goto runMode;
                }
                // Reached when no mode matched; the catch below turns this into ErrorUnknown.
                throw new Exception("Обнаружен недостяжимый код.");
            }
            catch (Exception e)
            {
                Logger.WriteToLog("ERROR: Произошла неизвестная ошибка при обновлении: " + e.Message);
                return (int)ErrorCodes.ExitCode.ErrorUnknown;
            }
        }

        /// <summary>
        /// Разбиваем параметры в том числе если аргумент заключен в кавычки ""
        /// </summary>
        /// <param name="cmdLine"></param>
        /// <returns></returns>
        private static string[] ParseArgs(string cmdLine)
        {
            var res = new System.Collections.Generic.List<string>();
            // Splitting on quotes gives unquoted text at even indices and quoted text at odd ones.
            // Example: a "b c" d gives a, "b c", d.
            // An executable path without spaces can come unquoted (Mono quotes it only when it holds a space): it
            // is quoted here, so that it always stands at index 1.
            cmdLine = System.Text.RegularExpressions.Regex.Replace(cmdLine, "^([^\" ]+)", "\"$1\"");
            var x1 = cmdLine.Split('"');
            var len = x1.Length;
            for (int i = 0; i < len; i++)
            {
                // Index 1 is the quoted executable path, so it is skipped.
                if (i == 1)//вынужденная мера, т.к. первый аргумент приходит криво, вообще непонятно как это правильно, т.к. очень много странностей в ОС, все сделал по принципу нечетные - пробелы, четные - строка
                    continue;
                var iitem = x1[i];
                if (!String.IsNullOrWhiteSpace(iitem))
                    if (i % 2 == 0)//не меняется
                        res.AddRange(iitem.Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)));
                    else//меняется - добавляем весь кусок за кавычками
                        res.Add(iitem);
            }
            return res.ToArray();
        }

        /// <summary>
        /// переходим на чтение параметров из внешнего файла
        /// </summary>
        /// <param name="fileWithExternalArgs"></param>
        /// <returns></returns>
        private static string[] ReadExternalArgs(string fileWithExternalArgs)
        {
            Logger.WriteToLog(string.Format("Переданы внешние аргументы командной строки в файле: '{0}'", fileWithExternalArgs));
            try
            {
                return File.ReadAllLines(fileWithExternalArgs);
            }
            catch (Exception e)
            {
                // Returns null on any read error, and the caller stops looking for arguments.
                Logger.WriteToLog("Произошла ошибка при чтении аргументов из внешнего файла. Будут использованы обычные аргументы." + e);
                return null;
            }
        }

        /// <summary>
        /// Фабричный метод создания обновлятора.
        /// Отдельный для каждого режима, варианта обновления, операционной системы.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static CommonUpdater CreateUpdater(string[] args)
        {
            // The mutex is taken before the branch but is passed only to ClientUpdater109.
            var mutex = MutexHelper.GetMutex();
            if (args.Contains("-serverupdate"))
            {
                Logger.WriteToLog("Уходим в ветку обновления сервера");
                return new ServerUpdater(args, new ProcessServiceWindows());
            }
            if (args.Contains("-clientupdate")) // для обновления клиента
            {
                Logger.WriteToLog("Уходим в ветку обновления клиента");

                // When a version argument is present, ClientUpdater110 is used; otherwise
                // ClientUpdater109.
                if (args.Contains("-version"))
                {
                    return new Updaters.ClientUpdater110(args, new ProcessServiceWindows());
                }
                return new ClientUpdater109(args, mutex, new ProcessServiceWindows());
            }
            return null;
        }

    }
}
