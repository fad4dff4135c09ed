/*
 * Unpacks an update package installer into a folder with the external innounp.exe utility, checks
 * what came out, and reports success, errors and progress through events. Unpack drives a small
 * state machine (Idle, Updating, Cancelling) guarded by _lockObj and runs UnpackCommonInstaller on
 * the caller's thread. That method clears the folder, starts and polls the utility, then reads
 * install_script.iss for the product type and version. CancelUnpack kills the running utility and
 * schedules RunUnpackAfterCancelIfNeed, which waits on _unpackFinished until the aborted run ends.
 * It then either returns to Idle or restarts with the path Unpack stored in the meantime. Every
 * failure and cancellation clears the folder again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Configurator.ServerUpdate.Gui
{
    /// <summary>
    /// Выделенный в отдельный класс процесс распаковки пакета обновления
    /// </summary>
    internal class UpdateUnpacker
    {
        private const string UpdateUnpackerLogName = "ServerUpdate_Unpacker";
        private readonly Gardalor.IMcLogger _logger;

        /// <summary>
        /// The script is read from the root of the unpacked folder; its AppName and AppVersion
        /// lines give the package type and version.
        /// </summary>
        private const string IssFileName = "install_script.iss";
        /// <summary>
        /// Only the presence of this file is checked; a package without it is rejected as
        /// IncorrectCommonInstaller.
        /// </summary>
        private const string PacketMetadataFileName = "CommonInstallerMetadata.xml";

        /// <summary>
        /// Путь к папке, в которой лежат распакованные файлы общего инсталлятора.
        /// </summary>
        private readonly string _unpackedCommonInstallerFilesDirPath;

        /// <summary>
        /// Внешний процесс распаковки обновления. Его можно убить при отмене.
        /// </summary>
        private static Process _unpackProcess;

        /// <summary>
        /// Объект бывшего UnpackProcess. Нужен, чтобы можно было определить, что процесс распаковки был убит.
        /// </summary>
        private static Process _killedUnpackProcess;

        /// <summary>
        /// Guards the state transitions, the launch of the utility and the folder deletion; Monitor
        /// locks are reentrant, so nested use on one thread does not deadlock.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Сигнал о том, что поток распаковки полностью завершился.
        /// </summary>
        private readonly ManualResetEventSlim _unpackFinished = new ManualResetEventSlim(true);

        /// <summary>
        /// Moves Idle to Updating in Unpack or the restart, and Updating to Cancelling in
        /// CancelUnpack; Cancelling is left only in RunUnpackAfterCancelIfNeed, and a finished run
        /// moves Updating back to Idle.
        /// </summary>
        private UpdateUnpackActions _currentAction;
        /// <summary>
        /// Set when Unpack arrives during cancelling; CancelUnpack clears it, so a later cancel
        /// also drops the queued restart.
        /// </summary>
        private bool _mustRunUnpackAfterCancel;
        /// <summary>
        /// Path kept for the queued restart; if Unpack is called several times while cancelling,
        /// only the last path is kept.
        /// </summary>
        private string _commonInstallerFilePath;
        /// <summary>
        /// Expected product type, compared case-insensitively with the ULTRA or LITE value derived
        /// from AppName.
        /// </summary>
        private readonly string _currentPackageType;

        public UpdateUnpacker(string unpackedCommonInstallerFilesDirPath, string currentPackageType)
        {
            _logger = Logger.CreateLogger(UpdateUnpackerLogName);
            _unpackedCommonInstallerFilesDirPath = unpackedCommonInstallerFilesDirPath;
            _currentPackageType = currentPackageType;
        }

        /// <summary>
        /// Событие, которое генерируется по окончании распаковки
        /// </summary>
        public event Action<string> UpdateUnpackSuccess;

        /// <summary>
        /// Событие, которое генерируется при ошибке в процессе распаковки
        /// </summary>
        public event Action<UpdateUnpackException> UpdateUnpackError;

        /// <summary>
        /// Событие, которое генерируется при изменении прогресса распаковки
        /// </summary>
        public event Action<int> UpdateUnpackProgressChanged;

        /// <summary>
        /// Метод, запускающий внешний процесс распаковки пакета обновления
        /// </summary>
        public void Unpack(string commonInstallerFilePath)
        {
            _logger.LogInfo($"Начали распаковку.");
            // Progress 0 is reported before the state check, so it is raised even when the call is
            // ignored or queued.
            UpdateUnpackProgressChanged?.Invoke(0);

            lock (_lockObj)
            {
                if (_currentAction == UpdateUnpackActions.Updating)
                {
                    // Распаковка уже запущена - ничего делать не нужно
                    return;
                }
                if (_currentAction == UpdateUnpackActions.Cancelling)
                {
                    // Распаковка запущена, но началась отмена, нам нужно дождаться всех завершений до начала распаковки.
                    _mustRunUnpackAfterCancel = true;
                    _commonInstallerFilePath = commonInstallerFilePath;
                    return;
                }
                if (_currentAction == UpdateUnpackActions.Idle)
                {
                    _currentAction = UpdateUnpackActions.Updating;
                    _mustRunUnpackAfterCancel = false;
                    // Clears the signal so that a restart waiting in RunUnpackAfterCancelIfNeed
                    // blocks until this run reaches its finally block.
                    _unpackFinished.Reset();
                }
            }
            // Runs synchronously: Unpack returns only after the run ends, and the events of this
            // run fire on the caller's thread.
            UnpackCommonInstaller(commonInstallerFilePath);

            _logger.LogInfo($"Закончили распаковку.");
        }

        /// <summary>
        /// Метод запускает процесс отмены распаковки.
        /// </summary>
        public void CancelUnpack()
        {
            _logger.LogInfo("Начали процесс отмены распаковки.");
            lock (_lockObj)
            {
                _mustRunUnpackAfterCancel = false;
                // Cancelling while Idle or already Cancelling only drops a queued restart.
                if (_currentAction != UpdateUnpackActions.Updating)
                {
                    return;
                }
                _currentAction = UpdateUnpackActions.Cancelling;
            }
            InterruptUnpackProcess();
            _logger.LogInfo("Завершили процесс отмены распаковки.");
        }

        /// <summary>
        /// Runs on the thread pool after a cancel; waiting on _unpackFinished first ensures the
        /// aborted run has executed its finally block, so its cleanup and state handling cannot
        /// overlap the restart. The event starts signalled, so the wait returns at once if no run
        /// is active.
        /// </summary>
        private void RunUnpackAfterCancelIfNeed()
        {
            _logger.LogInfo("Сразу после отмены распаковки начинаем новую.");
            _unpackFinished.Wait();
            lock (_lockObj)
            {
                // Without a queued request, this is the only place the state leaves Cancelling.
                if (!_mustRunUnpackAfterCancel)
                {
                    _currentAction = UpdateUnpackActions.Idle;
                    return;
                }

                _currentAction = UpdateUnpackActions.Updating;
                _mustRunUnpackAfterCancel = false;
                _unpackFinished.Reset();
            }
            // The restart runs on a pool thread, so its events are raised there and not on the
            // thread that called Unpack.
            Task.Run(() => UnpackCommonInstaller(_commonInstallerFilePath));
        }

        /// <summary>
        /// Метод распаковывает общий инсталлятор в папку.
        /// </summary>
        private void UnpackCommonInstaller(string commonInstallerFilePath)
        {
            // A cancelled run must not touch the state in finally; the state stays Cancelling for
            // RunUnpackAfterCancelIfNeed to resolve.
            bool isCancelException = false;
            try
            {
                // Starts from an empty folder, so the checks below only see files of this package.
                TryClearCommonInstallerFolder();

                UnpackInnoSetupInstaller(commonInstallerFilePath, _unpackedCommonInstallerFilesDirPath);

                var uploadedPackageType = TryGetUploadedPackageType();
                // If the script is missing, the type is an empty string and the mismatch reports
                // IncorrectProductType rather than IncorrectCommonInstaller. Example: expected
                // "lite" and an AppName containing "Ultra" gives "ULTRA", which is a mismatch.
                if (!_currentPackageType.Equals(uploadedPackageType, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new UpdateUnpackException(UpdateUnpackErrors.IncorrectProductType);
                }

                var uploadedPackageVersion = TryGetUploadedPackageVersion();
                // Both a non-empty version and the metadata file are required.
                if (string.IsNullOrEmpty(uploadedPackageVersion) || !MetadataFileExists())
                {
                    throw new UpdateUnpackException(UpdateUnpackErrors.IncorrectCommonInstaller);
                }
                
                _logger.LogInfo($"Распаковка завершилась успешно.");
                UpdateUnpackSuccess?.Invoke(uploadedPackageVersion);
            }
            catch (UpdateUnpackException ex)
            {
                TryClearCommonInstallerFolder();
                switch (ex.UpdateUnpackError)
                {
                    case UpdateUnpackErrors.Cancelled:
                        isCancelException = true;
                        _logger.LogInfo("Распаковка была отменена.");
                        break;
                    case UpdateUnpackErrors.IncorrectProductType:
                    case UpdateUnpackErrors.IncorrectCommonInstaller:
                    case UpdateUnpackErrors.UnknownError:
                        _logger.LogException(ex, $"В процессе распаковки пакета обновления сервера произошла ошибка.");
                        break;
                }
                // Cancellation is reported through the same error event; subscribers tell it apart
                // by UpdateUnpackError.
                UpdateUnpackError?.Invoke(ex);
            }
            catch (Exception ex)
            {
                TryClearCommonInstallerFolder();
                _logger.LogException(ex, $"В процессе распаковки пакета обновления сервера произошла ошибка.");
                // Any other exception is wrapped as UnknownError, so subscribers always receive an
                // UpdateUnpackException.
                UpdateUnpackError?.Invoke(new UpdateUnpackException("Произошла ошибка при распаковке пакета обновления", ex));
            }
            finally
            {
                if (!isCancelException)
                {
                    lock (_lockObj)
                    {
                        // Only Updating is reset. If a cancel arrived while the run failed for
                        // another reason, the state is Cancelling and is left to
                        // RunUnpackAfterCancelIfNeed.
                        if (_currentAction == UpdateUnpackActions.Updating)
                        {
                            _currentAction = UpdateUnpackActions.Idle;
                            _mustRunUnpackAfterCancel = false;
                        }
                    }
                }
                // Set on every path, which releases a waiting RunUnpackAfterCancelIfNeed.
                _unpackFinished.Set();
            }
            
        }

        /// <summary>
        /// Called only from CancelUnpack, after the state has become Cancelling.
        /// </summary>
        private void InterruptUnpackProcess()
        {
            try
            {
                _logger.LogInfo("Попытка остановить утилиту распаковки.");
                if (_unpackProcess != null)
                {
                    if (!_unpackProcess.HasExited)
                    {
                        _logger.LogInfo("Сейчас будет попытка убить утилиту распаковки.");
                        _unpackProcess.Kill();
                        // The killed object is remembered so that UnpackInnoSetupInstaller can
                        // classify the non-zero exit code as Cancelled instead of UnknownError.
                        _killedUnpackProcess = _unpackProcess;
                    }
                    else
                    {
                        _logger.LogInfo("Утилита еще не успела запуститься, поэтому останавливать нечего.");
                    }
                }
                // Cleared on every path, so a later cancel does not touch this process object
                // again.
                _unpackProcess = null;
            }
            catch (InvalidOperationException)
            {
                // HasExited throws InvalidOperationException when the object has no associated
                // process; this is treated as nothing left to stop.
                _logger.LogInfo("Утилита распаковки уже завершилась, поэтому останавливать нечего.");
                _unpackProcess = null;
            }
            finally
            {
                TryClearCommonInstallerFolder();
                // The restart check runs even if killing failed, so the state cannot remain
                // Cancelling.
                Task.Run(() => RunUnpackAfterCancelIfNeed());
            }
        }

        /// <summary>
        /// Запускает утилиту, которая распаковывает пакет обновления
        /// </summary>
        private void UnpackInnoSetupInstaller(string pathToInstaller, string destinationFolder)
        {
            // innounp.exe is expected in the same directory as the executing assembly.
            var communicationPanelDirPath = Assembly.GetExecutingAssembly().Location;
            var configuratorDir = Path.GetDirectoryName(communicationPanelDirPath);

            using (var unpackProcess = new Process())
            {
                unpackProcess.StartInfo.FileName = Path.Combine(configuratorDir, "innounp.exe");
                unpackProcess.StartInfo.UseShellExecute = false;
                unpackProcess.StartInfo.CreateNoWindow = true;
                // Both paths are quoted, so folders containing spaces stay single arguments.
                unpackProcess.StartInfo.Arguments = $" -e -b -y -d\"{destinationFolder}\" \"{pathToInstaller}\"";
                // The state check and the publishing of _unpackProcess share the lock with
                // CancelUnpack, so a cancel either finds the process to kill or stops the launch
                // here.
                lock (_lockObj)
                {
                    if (_currentAction != UpdateUnpackActions.Updating)
                    {
                        _logger.LogInfo("Не будем запускать утилиту распаковки, т.к. была команда отмены.");
                        throw new UpdateUnpackException(UpdateUnpackErrors.Cancelled);
                    }
                    unpackProcess.Start();
                    _unpackProcess = unpackProcess;
                    _logger.LogInfo("Запустили утилиту распаковки");
                }

                int unpackProgress = 0;
                var startTime = Environment.TickCount;
                // Polls once a second; the loop ends only when the process has exited, because
                // only then does progress reach 100.
                while (unpackProgress < 100)
                {
                    unpackProgress = GetProgressOfUnpack(unpackProcess, pathToInstaller, destinationFolder);
                    UpdateUnpackProgressChanged?.Invoke(unpackProgress);

                    // 7,200,000 ms is two hours; subtracting TickCount values stays correct across
                    // its wraparound in unchecked arithmetic.
                    if (Environment.TickCount - startTime > 7200000)
                    {
                        _logger.LogInfo("Не дождались окончания распаковки.");
                        throw new UpdateUnpackException(UpdateUnpackErrors.UnknownError);
                    }
                    Thread.Sleep(1000);
                }
                if (unpackProcess.ExitCode != 0)
                {
                    _logger.LogInfo($"Процесс распаковки завершился с ненулевым ExitCode = {unpackProcess.ExitCode}.");
                    // Comparing the object with _killedUnpackProcess separates a user cancel from
                    // a real failure of the utility.
                    if (unpackProcess == _killedUnpackProcess)
                    {
                        _logger.LogInfo("Всё было на самом деле Ок, просто пользователь отменил загрузку пакета.");
                        throw new UpdateUnpackException(UpdateUnpackErrors.Cancelled);
                    }
                    throw new UpdateUnpackException(UpdateUnpackErrors.UnknownError);
                }
            }
        }

        /// <summary>
        /// Estimates progress as unpacked bytes over installer size, capped at 99 while the utility
        /// runs. Example: a 200 MB installer with 50 MB unpacked gives 25; 250 MB unpacked would
        /// give 125, which is reported as 99.
        /// </summary>
        private int GetProgressOfUnpack(Process unpackProcess, string pathToInstaller, string destinationFolder)
        {
            // Only an exited process yields 100, which ends the polling loop.
            if (unpackProcess.HasExited)
            {
                return 100;
            }

            var fileInfo = new FileInfo(pathToInstaller);
            // A missing installer or a folder not yet created reads as 0.
            if (!fileInfo.Exists)
            {
                return 0;
            }
            var fileSize = fileInfo.Length;

            var dirInfo = new DirectoryInfo(destinationFolder);
            if (!dirInfo.Exists)
            {
                return 0;
            }
            var dirSize = GetDirSize(dirInfo);

            var progress = 1.0 * dirSize / fileSize * 100.0;
            if (progress > 99)
            {
                progress = 99;
            }

            return (int)progress;
        }

        private static long GetDirSize(DirectoryInfo dir)
        {
            // Recursive sum of all file lengths in the folder and every subfolder.
            return dir.GetFiles().Sum(file => file.Length) + dir.GetDirectories().Sum(subdir => GetDirSize(subdir));
        }

        /// <summary>
        /// Returns an empty string when the folder or the script is missing; UnpackCommonInstaller
        /// treats an empty result as IncorrectCommonInstaller.
        /// </summary>
        public string TryGetUploadedPackageVersion()
        {
            var issFilePath = Path.Combine(_unpackedCommonInstallerFilesDirPath, IssFileName);
            _logger.LogInfo($"Пытаемся определить версию пакета из iss файла по пути: {issFilePath}.");
            if (!Directory.Exists(_unpackedCommonInstallerFilesDirPath))
            {
                _logger.LogInfo($"Неудача, такого пути не оказалось - папки нет: {_unpackedCommonInstallerFilesDirPath}");
                return string.Empty;
            }

            if (!File.Exists(issFilePath))
            {
                _logger.LogInfo($"Такого файла нет: {issFilePath}");
                return string.Empty;
            }

            var packageVersion = ParseVersionFromIssFile(issFilePath);
            _logger.LogInfo($"Получен номер версии: {packageVersion}");
            return packageVersion;
        }


        private string TryGetUploadedPackageType()
        {
            var issFilePath = Path.Combine(_unpackedCommonInstallerFilesDirPath, IssFileName);
            _logger.LogInfo($"Пытаемся определить тип пакета из iss файла по пути: {issFilePath}.");
            if (!Directory.Exists(_unpackedCommonInstallerFilesDirPath))
            {
                _logger.LogInfo($"Неудача, такого пути не оказалось - папки нет: {_unpackedCommonInstallerFilesDirPath}");
                return string.Empty;
            }

            if (!File.Exists(issFilePath))
            {
                _logger.LogInfo($"Такого файла нет: {issFilePath}");
                return string.Empty;
            }

            var packageType = ParseTypeFromIssFile(issFilePath);
            _logger.LogInfo($"Получен тип пакета: {packageType}");
            return packageType;
        }

        private string ParseVersionFromIssFile(string issFilePath)
        {
            var lines = File.ReadAllLines(issFilePath);
            // Takes the first line that begins with AppVersion, ignoring case.
            var versionLine = lines.FirstOrDefault(s => s.StartsWith("AppVersion", true, System.Globalization.CultureInfo.InvariantCulture));

            if (string.IsNullOrEmpty(versionLine))
            {
                return string.Empty;
            }

            // Everything after the first '=' is returned untrimmed, so "AppVersion=3.2.1" gives
            // "3.2.1". For a line without '=', IndexOf gives -1, the index becomes 0 and the whole
            // line is returned.
            var versionIndex = versionLine.IndexOf("=", StringComparison.Ordinal) + 1;
            return versionLine.Substring(versionIndex);
        }


        private string ParseTypeFromIssFile(string issFilePath)
        {
            var lines = File.ReadAllLines(issFilePath);
            var versionLine = lines.FirstOrDefault(s => s.StartsWith("AppName", true, System.Globalization.CultureInfo.InvariantCulture));

            if (string.IsNullOrEmpty(versionLine))
            {
                return string.Empty;
            }

            var versionIndex = versionLine.IndexOf("=", StringComparison.Ordinal) + 1;
            var trimmedTailString = versionLine.Substring(versionIndex);

            // Any AppName containing ULTRA in any case maps to "ULTRA" and every other name maps
            // to "LITE", so the result is never empty once an AppName line exists.
            var result = trimmedTailString.ToUpperInvariant().Contains("ULTRA") ? "ULTRA" : "LITE";
            return result;
        }

        private bool MetadataFileExists()
        {
            return File.Exists(Path.Combine(_unpackedCommonInstallerFilesDirPath, PacketMetadataFileName));
        }

        /// <summary>
        /// Deletes the whole folder recursively, trying up to five times with 500 ms pauses, and
        /// gives up silently after the fifth failure. The lock is held during the pauses, so Unpack
        /// and CancelUnpack can block while it retries.
        /// </summary>
        private void TryClearCommonInstallerFolder()
        {
            lock (_lockObj)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        if (Directory.Exists(_unpackedCommonInstallerFilesDirPath))
                        {
                            Directory.Delete(_unpackedCommonInstallerFilesDirPath, true);
                        }
                        _logger.LogInfo("Удалили распакованные файлы общего инсталлятора");
                        return;
                    }
                    catch (Exception)
                    {
                        _logger.LogInfo("Не удалось удалить распакованные файлы общего инсталлятора");
                        Thread.Sleep(500);
                    }
                }
            }
        }
    }
	
    internal enum UpdateUnpackActions : int
    {
        Idle,
        Updating,
        Cancelling
    }

    internal enum UpdateUnpackErrors : int
    {
        Cancelled,
        IncorrectCommonInstaller,
        IncorrectProductType,
        UnknownError
    }

    [Serializable]
    internal class UpdateUnpackException : ApplicationException
    {
        /// <summary>
        /// The kind of failure that UnpackCommonInstaller and event subscribers switch on.
        /// </summary>
        public UpdateUnpackErrors UpdateUnpackError { get; }

        /// <summary>
        /// Leaves UpdateUnpackError at its default, Cancelled, the zero member.
        /// </summary>
        public UpdateUnpackException()
        {
        }
        
        /// <summary>
        /// The message is empty; the meaning is carried by the enum value alone.
        /// </summary>
        public UpdateUnpackException(UpdateUnpackErrors updateUnpackError) : base(string.Empty)
        { 
            UpdateUnpackError = updateUnpackError;
        }

        public UpdateUnpackException(string message, Exception inner)
            : base(message, inner)
        {
            // Wrapped unexpected exceptions are always classified as UnknownError.
            UpdateUnpackError = UpdateUnpackErrors.UnknownError;
        }

        protected UpdateUnpackException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
