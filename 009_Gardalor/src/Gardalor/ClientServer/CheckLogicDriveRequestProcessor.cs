/*
 * Checks whether a directory on a storage drive can be added, restored or deleted as an archive
 * logic drive, and sends back one CheckLogicDriveAnswer through a queue that is streamed to the
 * client. _Initialize stores the request and starts a background thread; the request call returns
 * without waiting for the result. WorkFunc runs its checks in a fixed order: server settings
 * present, drive name not already listed, drive root matches a ready system drive, then what
 * ArchiveLogicDrive.xml in the target directory says. It may delete the directory or write a fresh
 * config. Each normal exit enqueues one answer and then sets _finished, and _WorkDone reports
 * completion only after the queue has drained.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Util;
using Localization;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = true, CanExecuteWhenIncorrectState = true)]
    internal class CheckLogicDriveRequestProcessor : StreamedRequestProcessor<CheckLogicDriveRequest, object>
    {
        private readonly ArchiveDriveService _archiveDrivesService;
        private readonly IAuthorizator _authorizator;

        /// <summary>
        /// The queue holding the outgoing answer and keep-alive events. The constructor also
        /// assigns it to queueReader, so whatever the worker enqueues is what gets streamed.
        /// _Release sets it to null.
        /// </summary>
        private DataQueue<object> _queue;
        /// <summary>
        /// Volatile because the worker thread writes it and _WorkDone reads it from another thread.
        /// </summary>
        private volatile bool _finished;
        /// <summary>
        /// Set in _Initialize before the worker thread starts; after that only the worker reads it.
        /// </summary>
        private CheckLogicDriveRequest _request;           

        public override string ToString()
        {
            return "CheckLogicDriveRequestProcessor";
        }

        public CheckLogicDriveRequestProcessor(PlatformServicesProvider platformServicesProvider, IAuthorizator authorizator)
        {
            _archiveDrivesService = platformServicesProvider.GetArchiveDriveService();
            _authorizator = authorizator;
            _queue = new DataQueue<object>(512, false, false);
            this.queueReader = _queue;
            MaxSentObjects = 5;
        }

        protected override void _Initialize(CheckLogicDriveRequest request)
        {
            _request = request;
            // Completion is signalled only through _finished and the queue, which _WorkDone reads.
            ThreadUtils.StartThread(SafeWorkFunc, "CheckLogicDriveRequestProcesor thread");
        }

        /// <summary>
        /// Any exception escaping WorkFunc is logged and sets _finished, so _WorkDone can still
        /// return true; in that case no answer is enqueued.
        /// </summary>
        private void SafeWorkFunc()
        {
            try
            {
                WorkFunc();
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, "CheckLogicDriveRequestProcesor WorkFunc");                
                _finished = true;
            }
        }

        private void WorkFunc()
        {
            var serverSettings = ServerContext.ServerSettings;
            // With no server settings the answer is DriveNotDeleted, whatever the request type.
            if (serverSettings == null)
            {
                Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("99 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                _finished = true;
                return;
            }

            Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("Начинаем проверку диска {0} на возможность добавления/удаления архива (DiveId = {1}, DriveStatus = {2})",
            _request.drive.DriveName, _request.drive.DriveId, _request.drive.DriveStatus));

            #region Проверка на уже существующий диск в списке библиотеки дисков
            // The duplicate check uses the string != operator on DriveName, which is ordinal and
            // case-sensitive, so "E:\" and "e:\" do not count as duplicates. If the check throws,
            // the error is logged and the method goes on to path validation.
            try
            {
                foreach (var driveSettings in serverSettings.archiveDrivesList)
                {
                    if (driveSettings.DriveName != _request.drive.DriveName)
                        continue;

                    Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("{0} Id of DublicateDrive = {1}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveDuplicate, driveSettings.DriveId));

                    _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveDuplicate));
                    _finished = true;
                    return;
                }
            }
            catch (Exception exc)
            {
                Logger.CreateLogger("ArchiveActions").LogException(exc, "sdfifddodfo");
                Logger.LogException(exc, "sdfifddodfo");
            }

            #endregion

            #region Проверка на доступность диска по пути разбирая имя диска по корневому каталогу
            // pathIsValid becomes true when the root of DriveName combined with Path equals the
            // RootDirectory of some ready drive, compared after ToUpper. For example, DriveName
            // "E:\" and Path "Archive" give E:\Archive with root E:\. The loop does not stop at a
            // match. Drives that are not ready are skipped. An exception leaves pathIsValid false,
            // which leads to WrongDrivePath.
            var pathIsValid = false;
            try
            {
                var allDrives = _archiveDrivesService.CreateDrivesList();
                var currentDiskInfo = new DirectoryInfo(Path.Combine(_request.drive.DriveName, _request.drive.Path));
                foreach (var currentDrive in allDrives)
                {
                    if (!DriveHelper.IsDriveReady(currentDrive, 60 * 1000))
                        continue;

                    if (currentDrive.RootDirectory.ToString().ToUpper() == _archiveDrivesService.CreateADiskObject(currentDiskInfo.FullName).RootDirectory.ToString().ToUpper())
                    {
                        pathIsValid = true;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.CreateLogger("ArchiveActions").LogException(exc, "dfsdofododf");
                Logger.LogException(exc, "dfsdofododf");
            }

            #endregion

            if (!pathIsValid)
            {
                Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("0{0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.WrongDrivePath));
                _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.WrongDrivePath));
                _finished = true;
                return;

            }

            #region Проверка что указывает на данный логический диск

            // The logic-drive config is expected inside the target directory itself, so deleting
            // that directory also removes the config.
            var archiveLogicDriveSettingsPath = Path.Combine(_request.drive.DriveName, _request.drive.Path, "ArchiveLogicDrive.xml");

            // If the server archive config file is missing, serverArchive stays null. Add then
            // fails with DriveCannotBeConnectedToArchive, and a newly created drive gets
            // Guid.Empty as its ArchiveId.
            var serverSettingsPath = LogDirectoryProvider.GetConfigFileName();

            ArchiveConfig serverArchive = null;
            if (FileHelper.Exists(serverSettingsPath))
            {
                serverArchive = ArchiveConfig.Deserialize(serverSettingsPath, serverSettingsPath);
            }

            // Set when a fresh logic-drive config should be written. That happens when there is no
            // config file (for any request type), or after a Delete removed the old one.
            var emptyManagerAndCreate = false;
            if (FileHelper.Exists(archiveLogicDriveSettingsPath))
            {
                // A null result gets its own handling: Add answers DriveNotExist, TryToRestore
                // answers DriveNotDeleted, and Delete wipes the directory and recreates the
                // config.
                var logicDrive = ArchiveLogicDriveConfig.Deserialize(archiveLogicDriveSettingsPath, archiveLogicDriveSettingsPath);
                if (logicDrive != null)
                {
                    // True when the config's ArchiveLogicDriveId is already registered in the
                    // server settings. Guid.Empty ids never count as a match. A failure while
                    // scanning leaves it false.
                    var allReadyIs = false;
                    try
                    {
                        foreach (var driveSettings in serverSettings.archiveDrivesList)
                        {
                            if (driveSettings.DriveId != Guid.Empty && driveSettings.DriveId == logicDrive.ArchiveLogicDriveId)
                            {
                                allReadyIs = true;
                                break;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.LogException(exc, "sdfifddodfo");
                    }

                    // An already registered drive answers DriveAdditionNotRequired for Add and
                    // TryToRestore; only Delete continues.
                    if (allReadyIs && _request.checkLogicDriveRequestType != CheckLogicDriveRequest.CheckLogicDriveRequestType.Delete)
                    {
                        Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("1 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdditionNotRequired));
                        _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdditionNotRequired));
                        _finished = true;
                        return;
                    }

                    // Add needs a server archive config whose ArchiveId equals the drive's. On
                    // success it answers DriveAdded with the existing ArchiveLogicDriveId and
                    // writes nothing.
                    if (_request.checkLogicDriveRequestType == CheckLogicDriveRequest.CheckLogicDriveRequestType.Add)
                    {
                        if (serverArchive == null || serverArchive.ArchiveId != logicDrive.ArchiveId)
                        {
                            Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("2 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveCannotBeConnectedToArchive));
                            _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveCannotBeConnectedToArchive));
                            _finished = true;
                            return;
                        }

                        Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("3 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdded));
                        _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType,
                            CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdded, logicDrive.ArchiveLogicDriveId));
                        _finished = true;
                        return;
                    }

                    if (_request.checkLogicDriveRequestType == CheckLogicDriveRequest.CheckLogicDriveRequestType.TryToRestore)
                    {
                        // исправляем менеджера, если на этом диске был заархивирован другой менеджер
                        if (serverArchive != null && serverArchive.ArchiveId != logicDrive.ArchiveId && logicDrive.ArchiveId != Guid.Empty)
                        {
                            // The config is rewritten only when a server config exists and the
                            // drive's ArchiveId is non-empty and different; otherwise the file is
                            // left as it is.
                            logicDrive.ArchiveId = serverArchive.ArchiveId;
                            logicDrive.Serialize();
                        }

                        Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("4 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdded));
                        _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType,
                            CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdded, logicDrive.ArchiveLogicDriveId));
                        _finished = true;
                        return;
                    }

                    // Delete removes the whole target directory. Success is judged only by whether
                    // the config file still exists afterwards, because deletion exceptions are
                    // logged and swallowed. After a successful delete, a new config is created in
                    // the same place.
                    if (_request.checkLogicDriveRequestType == CheckLogicDriveRequest.CheckLogicDriveRequestType.Delete)
                    {
                        try
                        {
                            TryDeleteDirectoryWithFilesAndSendKeepAliveEvents();
                        }
                        catch (Exception exc)
                        {
                            Logger.LogException(exc, "sdososssdgdosdo");
                        }

                        if (FileHelper.Exists(archiveLogicDriveSettingsPath))
                        {
                            Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("5 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                            _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                            _finished = true;
                            return;
                        }

                        emptyManagerAndCreate = true;
                    }
                }
                else
                {
                    if (_request.checkLogicDriveRequestType == CheckLogicDriveRequest.CheckLogicDriveRequestType.Add)
                    {
                        Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("6 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotExist));
                        _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotExist));
                        _finished = true;
                        return;
                    }
                    if (_request.checkLogicDriveRequestType == CheckLogicDriveRequest.CheckLogicDriveRequestType.TryToRestore)
                    {
                        Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("7 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                        _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                        _finished = true;
                        return;
                    }
                    if (_request.checkLogicDriveRequestType == CheckLogicDriveRequest.CheckLogicDriveRequestType.Delete)
                    {
                        try
                        {
                            TryDeleteDirectoryWithFilesAndSendKeepAliveEvents();
                        }
                        catch (Exception exc)
                        {
                            Logger.LogException(exc, "sdososssdgdfddfdfosdo");
                        }
                        if (FileHelper.Exists(archiveLogicDriveSettingsPath))
                        {
                            Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("8 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                            _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
                            _finished = true;
                            return;
                        }

                        emptyManagerAndCreate = true;
                    }
                }
            }
            else
            {
                emptyManagerAndCreate = true;
            }

            if (emptyManagerAndCreate)
            {
                Logger.CreateLogger("ArchiveActions").LogInfo("Создаем новый логический диск");

                // для того чтобы не возникало понтенциальных конфликтов
                Thread.Sleep(1000);

                // The directory has to be recreated because the Delete branch removed it.
                if (!Directory.Exists(Path.Combine(_request.drive.DriveName, _request.drive.Path)))
                {
                    Directory.CreateDirectory(Path.Combine(_request.drive.DriveName, _request.drive.Path));
                }

                var allDrives = _archiveDrivesService.CreateDrivesList();
                var currentDiskInfo = new DirectoryInfo(Path.Combine(_request.drive.DriveName, _request.drive.Path));
                // Uses the same root matching as the path check. The config is written only for
                // the first matching ready drive. If none matches now, for example because the
                // drive stopped being ready, control falls through to DriveNotDeleted.
                foreach (var currentDrive in allDrives)
                {
                    if (!DriveHelper.IsDriveReady(currentDrive, 60 * 1000))
                        continue;

                    if (currentDrive.RootDirectory.ToString().ToUpper() == _archiveDrivesService.CreateADiskObject(currentDiskInfo.FullName).RootDirectory.ToString().ToUpper())
                    {
                        // The new config gets a fresh ArchiveLogicDriveId, which is also returned
                        // in the answer. Its ArchiveId is the server's, or Guid.Empty when there
                        // is no server config.
                        var arch = new ArchiveLogicDriveConfig(archiveLogicDriveSettingsPath)
                        {
                            ArchiveId = serverArchive != null ? serverArchive.ArchiveId : Guid.Empty,
                            ArchiveLogicDriveId = Guid.NewGuid(),
                            IsTemporalArchive = TemporalServerHelper.IsTemporalServer(),
                            RingId = new Guid("56D63197-2F88-4ce0-8CB3-C18310A11BCB"),
                            ArchiveBaseDirectory = Path.Combine(_request.drive.DriveName, _request.drive.Path),
                            IsUseFirebird = true
                        };
                        arch.Serialize();

                        Logger.CreateLogger("ArchiveActions").LogInfo("Успешно создали новый логический диск");
                        _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveAdded, arch.ArchiveLogicDriveId));
                        _finished = true;
                        return;
                    }
                }
            }

            #endregion

            #region Не все сделали

            // Reached when a fresh config could not be written to any matching ready drive, or
            // when the request type is none of Add, TryToRestore and Delete.
            Logger.CreateLogger("ArchiveActions").LogInfo(string.Format("99 {0}", CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
            _queue.Enqueue(new CheckLogicDriveRequest.CheckLogicDriveAnswer(_request.checkLogicDriveRequestType, CheckLogicDriveRequest.CheckLogicDriveAnswerResult.DriveNotDeleted));
            _finished = true;
            return;

            #endregion
        }

        /// <summary>
        /// Keeps the stream alive during a possibly long delete. Wait(5000) returns false on each
        /// timeout, so a KeepAliveEvent is enqueued every five seconds until Set is called. For
        /// example, a 12-second delete yields two events, at about 5 and 10 seconds. LongRunning
        /// gives the loop a thread of its own.
        /// </summary>
        private void TryDeleteDirectoryWithFilesAndSendKeepAliveEvents()
        {
            var thread = new ManualResetEventSlim(false);
            var sendKeepAliveTask = new Task(() =>
            {
                while (!thread.Wait(5000))
                {
                    _queue.Enqueue(new KeepAliveEvent());
                }
            }, TaskCreationOptions.LongRunning);
            sendKeepAliveTask.Start();

            DirectoryHelper.TryDeleteDirectoryWithFiles(Path.Combine(_request.drive.DriveName, _request.drive.Path));

            // Set ends the keep-alive loop, and waiting for the task ensures no keep-alive is
            // enqueued after the final answer.
            thread.Set();
            sendKeepAliveTask.Wait();
        }

        protected override void _PrepareDataForSending(CheckLogicDriveRequest request)
        {
        }

        /// <summary>
        /// Stays false while items are still queued, so the answer is sent before the processor
        /// counts as done. Any exception, such as reading Count after _Release has set _queue to
        /// null, is logged and treated as done.
        /// </summary>
        protected override bool _WorkDone
        {
            get
            {
                try
                {
                    if (_queue.Count > 0) return false;
                    if (_finished) return true;

                    return false;
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc, "");
                    return true;
                }
            }
        }

        protected override void _Release()
        {
            _queue = null;
        }

        /// <summary>
        /// Configure rights pass on their own; otherwise superuser authentication is required. A
        /// failed check counts toward anti-flood and is returned, not thrown.
        /// </summary>
        protected override Exception _ValidateRequestSafe(CheckLogicDriveRequest request)
        {
            if (_authorizator.CanConfigure(AuthInfo))
                return null;

            if (!_authorizator.AuthenticateSuperUser(AuthInfo))
            {
                CheckAntiFloodWhenIncorrectLoginOrPassword();
                return new ServerRequestErrorException(Localization.Strings.Common.MsgWrongAuthentificate);
            }

            return null;
        }
    }
}
