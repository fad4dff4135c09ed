/*
 * Extracts a common installer into a working folder with an external tool, validates the result
 * and reports success, failure and progress through events. Unpack runs the whole extraction on
 * the calling thread. CancelUnpack kills the tool and hands off to a background task that waits
 * for the cancelled run to end; that task then goes Idle or starts an unpack requested during the
 * cancel. CurrentUpdatingState, the flags and _unpackProcess are changed under _lockObj. After any
 * failed run the working folder is deleted.
 */
using Gardalor;
using Gardalor.FileSystem;
using Gardalor.Server;
using Configurator.DisconnectModule;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Configurator.ServerUpdate
{
    internal class UpdateUnpacker
    {
        #region поля
        #region константы
        private const string UpdateUnpackerLogName = "ServerUpdate_Unpacker";
        #endregion

        #region readonly поля
        private readonly IMcLogger _logger;
        
        private const string IssFileName = "install_script.iss";
        private const string PacketMetadataFileName = "CommonInstallerMetadata.xml";
        /// <summary>
        /// Deleted before every run and after each failure, so anything else stored there is lost.
        /// </summary>
        private readonly string _unpackedCommonInstallerFilesDirPath;
        #endregion

        #region static поля

        /// <summary>
        /// Tool process of the current run, kept so InterruptUnpackProcess can kill it; stored
        /// under the lock right after the process starts.
        /// </summary>
        private static Process _unpackProcess;
        /// <summary>
        /// Process killed by the last cancel; a non-zero exit from this same process is reported as
        /// Cancelled instead of UnknownError.
        /// </summary>
        private static Process _killedUnpackProcess;
        
        #endregion

        #region поля без объяснений

        /// <summary>
        /// Set by Unpack during a cancel, with the installer path stored in
        /// _commonInstallerFilePath. A later call overwrites the path. CancelUnpack clears the
        /// flag, which drops the queued request.
        /// </summary>
        private bool _mustRunUnpackAfterCancel;
        /// <summary>
        /// True from the moment an unpack run is started until that run has finished.
        /// </summary>
        private bool _isUnpackRunning;
        private string _commonInstallerFilePath;
        /// <summary>
        /// Compared, ignoring case, with IssFile.UpdatePackageType, e.g. edition Lite rejects a
        /// script whose AppName contains ULTRA.
        /// </summary>
        private readonly string _currentPackageTypeString;
        #endregion
        #endregion

        #region свойства

        public UnpackUpdatingState CurrentUpdatingState { get; private set; }

        private readonly object _lockObj = new Object();
        #endregion

        #region ctor

        public UpdateUnpacker(string unpackedCommonInstallerFilesDirPath, ServerEditions serverEdition)
        {
            _logger = Logger.CreateLogger(UpdateUnpackerLogName);
            _unpackedCommonInstallerFilesDirPath = unpackedCommonInstallerFilesDirPath;
            _currentPackageTypeString = serverEdition.ToString();
        }
        #endregion

        #region события

        /// <summary>
        /// Carries the AppVersion text from the install script.
        /// </summary>
        public event Action<string> UpdateUnpackSuccess;

        /// <summary>
        /// Also raised for a cancelled run, whose exception carries UnpackUpdatingError.Cancelled.
        /// </summary>
        public event Action<UpdateUnpackException> UpdateUnpackError;

        /// <summary>
        /// Reports 0 at each Unpack call, then about once a second while the tool runs, never above
        /// 99 until the tool exits.
        /// </summary>
        public event Action<int> UpdateUnpackProgressChanged;
        #endregion

        #region public методы

        /// <summary>
        /// A call while Updating is ignored and a call while Cancelling is queued; both return at
        /// once after reporting progress 0. A queued run later executes on a background task, so
        /// its events are raised from that thread.
        /// </summary>
        public void Unpack(string commonInstallerFilePath)
        {
            _logger.LogInfo("Начали распаковку.");
            UpdateUnpackProgressChanged?.Invoke(0);
            lock (_lockObj)
            {
                if (CurrentUpdatingState == UnpackUpdatingState.Updating)
                {
                    return;
                }
                if (CurrentUpdatingState == UnpackUpdatingState.Cancelling)
                {
                    _mustRunUnpackAfterCancel = true;
                    _commonInstallerFilePath = commonInstallerFilePath;
                    return;
                }
                CurrentUpdatingState = UnpackUpdatingState.Updating;
                _mustRunUnpackAfterCancel = false;
                _isUnpackRunning = true;
            }
            
            UnpackCommonInstaller(commonInstallerFilePath);            

            _logger.LogInfo("Закончили распаковку.");
        }

        /// <summary>
        /// Changes no state unless a run is Updating, but always drops a queued request.
        /// </summary>
        public void CancelUnpack()
        {
            _logger.LogInfo("Начали процесс отмены распаковки.");

            lock (_lockObj)
            {
                _mustRunUnpackAfterCancel = false;
                if (CurrentUpdatingState != UnpackUpdatingState.Updating)
                {
                    return;
                }
                CurrentUpdatingState = UnpackUpdatingState.Cancelling;
            }
            
            InterruptUnpackProcess();

            _logger.LogInfo("Завершили процесс отмены распаковки.");
        }

        /// <summary>
        /// Makes up to five attempts 500 ms apart and returns without throwing after the last
        /// failure; an absent folder counts as success. The lock is held throughout, so other state
        /// changes wait meanwhile.
        /// </summary>
        public void TryClearCommonInstallerFolder()
        {
            lock(_lockObj)
            {
                for (var i = 0; i < 5; i++)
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
                    catch(Exception)
                    {
                        _logger.LogInfo("Не удалось удалить распакованные файлы общего инсталлятора");
                        Thread.Sleep(500);
                    }
                }
            }
        }
        #endregion

        #region private методы
        
        /// <summary>
        /// Waits until the cancelled run clears _isUnpackRunning before deciding, so that run's
        /// cleanup cannot reset the state or delete the folder of an unpack started here.
        /// Monitor.Wait releases the lock while waiting.
        /// </summary>
        private void RunUnpackAfterCancelIfNeed()
        {
            _logger.LogInfo("Сразу после отмены распаковки начинаем новую.");
            lock (_lockObj)
            {
                while (_isUnpackRunning)
                {
                    Monitor.Wait(_lockObj);
                }
                if (!_mustRunUnpackAfterCancel)
                {
                    CurrentUpdatingState = UnpackUpdatingState.Idle;
                    return;
                }
                CurrentUpdatingState = UnpackUpdatingState.Updating;
                _mustRunUnpackAfterCancel = false;
                _isUnpackRunning = true;
            }
            Task.Run(() => UnpackCommonInstaller(_commonInstallerFilePath));
        }

        /// <summary>
        /// Order: clear the folder, extract, then require the install script, a package type
        /// matching the edition, a non-empty version and the metadata XML. Any failure clears the
        /// folder and raises UpdateUnpackError, with unexpected exceptions wrapped in an
        /// UpdateUnpackException.
        /// </summary>
        private void UnpackCommonInstaller(string commonInstallerFilePath)
        {
            var isCancelled = false;
            try
            {
                TryClearCommonInstallerFolder();                
                
                UnpackInnoSetupInstaller(commonInstallerFilePath, _unpackedCommonInstallerFilesDirPath);
                var packageMetaDataFilePath = Path.Combine(_unpackedCommonInstallerFilesDirPath, IssFileName);
                var issFile = new IssFile(new FileWrapper(packageMetaDataFilePath));
                if (!issFile.IsExist)
                {
                    _logger.LogError($"Не удалось найти iss файл {packageMetaDataFilePath} после распоковки инсталятора");
                    throw new UpdateUnpackException(UnpackUpdatingError.UnknownError);
                }
                if (!_currentPackageTypeString.Equals(issFile.UpdatePackageType, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new UpdateUnpackException(UnpackUpdatingError.IncorrectProductType);
                }
                var versionString = issFile.UpdatePackageVersion;
                if (string.IsNullOrEmpty(versionString) || !MetadataFileExists())
                {
                    throw new UpdateUnpackException(UnpackUpdatingError.IncorrectCommonInstaller);
                }
                _logger.LogInfo("Распаковка завершилась успешно.");
                UpdateUnpackSuccess?.Invoke(versionString);
            }
            catch (UpdateUnpackException exception)
            {
                TryClearCommonInstallerFolder();                
                if (exception.UnpackUpdatingError == UnpackUpdatingError.Cancelled)
                {
                    isCancelled = true;
                    _logger.LogInfo("Распаковка была отменена.");
                }
                else
                {
                    _logger.LogException(exception, "В процессе распаковки пакета обновления сервера произошла ошибка.");
                }
                UpdateUnpackError?.Invoke(exception);
            }
            catch (Exception exception)
            {
                TryClearCommonInstallerFolder();
                _logger.LogException(exception, "В процессе распаковки пакета обновления сервера произошла ошибка.");
                UpdateUnpackError?.Invoke(new UpdateUnpackException("Произошла ошибка при распаковке пакета обновления", exception));
            }
            finally
            {

                // After a cancel the state is left to RunUnpackAfterCancelIfNeed, which starts
                // a queued unpack only after this run has finished.
                if (!isCancelled)
                {
                    lock (_lockObj)
                    {
                        // Checking for Updating also covers a cancel that arrives after the tool
                        // exited normally: the state is then Cancelling and stays so.
                        if (CurrentUpdatingState == UnpackUpdatingState.Updating)
                        {
                            CurrentUpdatingState = UnpackUpdatingState.Idle;
                            _mustRunUnpackAfterCancel = false;
                            _unpackProcess = null;
                        }
                    }
                }
                // Wakes RunUnpackAfterCancelIfNeed, which waits on this monitor for the flag to
                // clear.
                lock (_lockObj)
                {
                    _isUnpackRunning = false;
                    Monitor.PulseAll(_lockObj);
                }
            }
        }
        
        /// <summary>
        /// The finally block clears the folder and schedules RunUnpackAfterCancelIfNeed even when
        /// no tool was running. A cancel that comes before the tool starts therefore still ends
        /// Idle or runs the queued unpack.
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
                        _killedUnpackProcess = _unpackProcess; 
                    }
                    else
                    {
                        _logger.LogInfo("Утилита еще не успела запуститься, поэтому останавливать нечего.");
                    }
                }

                _unpackProcess = null;
            }
            finally
            {
                TryClearCommonInstallerFolder();
                Task.Run(() => RunUnpackAfterCancelIfNeed());
            }
        }

        private void UnpackInnoSetupInstaller(string pathToInstaller, string destinationFolder)
        {
            using (var process = new Process())
            {
                process.StartInfo.FileName = Path.Combine(Gardalor.Util.DirUtils.GetBaseDirectory(), "innounp.exe");
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;

                // The destination folder and installer path are quoted, so paths containing spaces
                // stay single arguments.
                process.StartInfo.Arguments = $" -e -b -y -d\"{destinationFolder}\" \"{pathToInstaller}\"";
                // Checking the state and storing _unpackProcess under one lock means a cancel
                // either finds the process to kill or keeps it from starting.
                lock (_lockObj)
                {
                    if (CurrentUpdatingState != UnpackUpdatingState.Updating)
                    {
                        _logger.LogInfo("Не будем запускать утилиту распаковки, т.к. была команда отмены.");
                        throw new UpdateUnpackException(UnpackUpdatingError.Cancelled);
                    }
                    process.Start();
                    _unpackProcess = process;
                    _logger.LogInfo("Запустили утилиту распаковки");
                }

                var currentProgress = 0;
                var whenUnpackStarts = Environment.TickCount;
                while (currentProgress < 100)
                {
                    currentProgress = GetProgressOfUnpack(process, pathToInstaller, destinationFolder);
                    UpdateUnpackProgressChanged?.Invoke(currentProgress);
                    // TickCount counts milliseconds, so 7,200,000 sets a two-hour limit.
                    if (Environment.TickCount - whenUnpackStarts > 7200000)
                    {
                        _logger.LogInfo("Не дождались окончания распаковки.");
                        throw new UpdateUnpackException(UnpackUpdatingError.UnknownError);
                    }
                    Thread.Sleep(1000);
                }
                // Reaching this point means the tool has exited, because progress only becomes 100
                // after that.
                if (process.ExitCode != 0)
                {
                    _logger.LogInfo($"Процесс распаковки завершился с ненулевым ExitCode = {process.ExitCode}.");
                    if (process == _killedUnpackProcess)
                    {
                        _logger.LogInfo("Всё было на самом деле Ок, просто пользователь отменил загрузку пакета.");
                        throw new UpdateUnpackException(UnpackUpdatingError.Cancelled);

                    }
                    throw new UpdateUnpackException(UnpackUpdatingError.UnknownError);
                }
            }
        }

        /// <summary>
        /// Estimates progress as extracted folder size divided by installer size, capped at 99
        /// while the tool runs. Example: 150 MB extracted from a 200 MB installer gives 75, and 250
        /// MB gives 99. A missing installer or folder gives 0.
        /// </summary>
        private int GetProgressOfUnpack(Process unpackProcess, string pathToInstaller, string destinationFolder)
        {
            if (unpackProcess.HasExited)
            {
                return 100;
            }
            var installerFile = new FileInfo(pathToInstaller);
            if (!installerFile.Exists)
            {
                return 0;
            }
            var installerLength = installerFile.Length;
            var folder = new DirectoryInfo(destinationFolder);
            if (!folder.Exists)
            {
                return 0;
            }            
            var folderSize = folder.RecursiveFilesSize();
            var dProgress = 1.0*folderSize/installerLength*100;
            if (dProgress > 99) dProgress = 99;
            return (int)dProgress;
        }

        private bool MetadataFileExists()
        {
            return File.Exists(Path.Combine(_unpackedCommonInstallerFilesDirPath, PacketMetadataFileName));
        }
        #endregion
    }
}
