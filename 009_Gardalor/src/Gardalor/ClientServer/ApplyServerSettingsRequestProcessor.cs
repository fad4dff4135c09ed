/*
 * Validates and applies a new ServerSettings object sent by a client. _ValidateRequestSafe runs
 * first: it stores the incoming settings in _settings and checks that they exist and that the
 * caller is authorised. It also checks that each archive drive's limits meet fixed minimums and
 * the drive's real capacity, and that the settings version and schema are not older than the
 * server's. It returns an exception describing the first failure, or null. ProcessRequestInternal
 * then unblocks a blocked server, records the request, raises a config-apply event and hands
 * _settings to ServerContext. The two methods share _settings, so validation must run on the same
 * instance before processing.
 */
using System;
using System.IO;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Localization;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Применение серверных настроек.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = true,
        CanExecuteWhenIncorrectState = true)]
    public class ApplyServerSettingsRequestProcessor
        : RequestProcessor<ApplyServerSettingsRequest>
    {
        /// <summary>
        /// Supplies the performance counter source used to look up live drive information for each
        /// configured archive drive.
        /// </summary>
        private readonly PlatformServicesProvider _platformServicesProvider;
        private readonly IChannelsConfigReader _channelsConfigReader;
        /// <summary>
        /// Decides whether the request's credentials may change configuration, either as a
        /// configuring user or as the super user.
        /// </summary>
        private readonly IAuthorizator _authorizator;
        /// <summary>
        /// Read just before applying settings to detect the Blocked state.
        /// </summary>
        private readonly IServerStatesManager _serverStatesManager;

        #region Constructors & Destructor

        public ApplyServerSettingsRequestProcessor(
            PlatformServicesProvider platformServicesProvider, 
            IChannelsConfigReader channelsConfigReader, 
            IAuthorizator authorizator, 
            IServerStatesManager serverStatesManager)
        {
            _platformServicesProvider = platformServicesProvider;
            _channelsConfigReader = channelsConfigReader;
            _authorizator = authorizator;
            _serverStatesManager = serverStatesManager;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Lower bound for each drive's MaxArchiveSize, in megabytes as the log text states; a
        /// drive set to 999 is rejected and 1000 passes.
        /// </summary>
        private const int ArcMinMaxSize = 1*1000;
        /// <summary>
        /// Lower bound, in megabytes, for each drive's MinFreeSpace, checked the same way as
        /// ArcMinMaxSize.
        /// </summary>
        private const int MinDriveFreeSpace = 1*1000;

        #endregion

        #region Private Fields
        /// <summary>
        /// Settings taken from the request during validation and applied later by
        /// ProcessRequestInternal; null until _ValidateRequestSafe has run.
        /// </summary>
        private ServerSettings _settings;

        #endregion

        public override string ToString()
        {
            return "ApplyServerSettingsRequestProcessor";
        }

        /// <summary>
        /// На случай возникновения проблем в процессе применения серверных настроек - 
        /// можно сделать первичную проверку настроек тут.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <returns>Результат проверки.</returns>
        protected override Exception _ValidateRequestSafe(ApplyServerSettingsRequest request)
        {
            // Stored before any check, so the field holds the latest request's settings even when
            // validation then fails.
            _settings = request.ServerSettings;

            ProcessLogger.Logger.LogInfo("Применение серверных настроек: инициализация.");

            if (_settings == null)
            {
                return new ServerRequestErrorException(Localization.Strings.ServerLib.ConfigIsNotSet);
            }

            // Either permission is enough, but the Login must also be non-empty, so valid
            // credentials with an empty Login are still refused.
            bool auth = _authorizator.CanConfigure(request.AuthInfo) ||
                       _authorizator.AuthenticateSuperUser(request.AuthInfo);

            if (String.IsNullOrEmpty(request.Login) || !auth)
            {
                ProcessLogger.Logger.LogInfo("Применение серверных настроек: ошибка авторизации.");
                return new ServerRequestErrorException(Localization.Strings.Common.MsgWrongAuthentificate);
            }

            // Checks stop at the first bad drive and return its error, so later drives are not
            // examined; an empty drive list passes this loop.
            foreach (var drive in _settings.archiveDrivesList)
            {
                if (drive.MaxArchiveSize < ArcMinMaxSize)
                {
                    ProcessLogger.Logger.LogInfo("Применение серверных настроек: " + 
                        string.Format("Некорректно задан максимальный размер архива для диска {0}. Размер не должен быть меньше {1} Мб.", drive.DriveName, ArcMinMaxSize));
                    return new ServerRequestErrorException(String.Format(Localization.Strings.ServerLib.IncorrectMaxArchiveSize1,
                                                                         drive.DriveName, ArcMinMaxSize));
                }

                if (drive.MinFreeSpace < MinDriveFreeSpace)
                {
                    ProcessLogger.Logger.LogInfo("Применение серверных настроек: " + 
                        string.Format("Некорректно задан минимальный размер свободного места на диске {0}. Размер не должен быть меньше {1} Мб.", drive.DriveName, MinDriveFreeSpace));
                    return new ServerRequestErrorException(String.Format(Localization.Strings.ServerLib.IncorrectMinArchiveSize1,
                                                                         drive.DriveName, MinDriveFreeSpace));
                }

                // A drive the platform cannot describe yields null and skips the capacity checks
                // below, so only the fixed minimums apply to it.
                DriveInfo driveInfo = _platformServicesProvider.GetPerformCountersInfo().GetDriveInfo(drive.DriveName);

                if (driveInfo != null)
                {
                    // A drive that is known but not ready fails the whole request.
                    if (!driveInfo.IsReady)
                    {
                        ProcessLogger.Logger.LogInfo(
                                string.Format(
                                    "Применение серверных настроек: Не удалось применить настройки, т.к." +
                                    "возникли проблемы с архивным диском({0}), диск недоступен.",
                                    drive.DriveName));
                        return
                            new ServerRequestErrorException(Localization.Strings.ServerLib.UnavailableArchiveDrive + " " +
                                                            drive.DriveName);
                    }

                    // Bytes are converted to megabytes; for example, a TotalSize of
                    // 536,870,912,000 bytes gives 512,000.
                    int driveCapacityMb = (int)(driveInfo.TotalSize / 1024 / 1024);
                    // A megabyte count past int range can wrap negative in the cast; such a
                    // capacity is only logged, and the two upper-bound checks below are skipped
                    // because they require a positive capacity.
                    if (driveCapacityMb < 0)
                    {
                        ProcessLogger.Logger.LogInfo("Применение серверных настроек:" + 
                            string.Format("Диска {0} : d.TotalSize = {1} б.", drive.DriveName, driveInfo.TotalSize));
                    }

                    // With a capacity of 512,000 MB, a MaxArchiveSize of 600,000 is rejected and
                    // 500,000 passes.
                    if (drive.MaxArchiveSize > driveCapacityMb && driveCapacityMb > 0)
                    {
                        ProcessLogger.Logger.LogInfo("Применение серверных настроек:" + 
                            string.Format("Некорректно задан максимальный размер архива для диска {0}. Размер не должен быть больше {1} Мб.", drive.DriveName, driveCapacityMb));
                        return new ServerRequestErrorException(String.Format(Localization.Strings.ServerLib.IncorrectMaxArchiveSize2,
                                                                             drive.DriveName, driveCapacityMb));
                    }
                    if (drive.MinFreeSpace > driveCapacityMb && driveCapacityMb > 0)
                    {
                        ProcessLogger.Logger.LogInfo("Применение серверных настроек:" + 
                            string.Format("Некорректно задан минимальный размер свободного места на диске {0}. Размер не должен быть больше {1} Мб.", drive.DriveName, driveCapacityMb));
                        return new ServerRequestErrorException(String.Format(Localization.Strings.ServerLib.IncorrectMinArchiveSize2,
                                                                             drive.DriveName, driveCapacityMb));
                    }
                }
            }

            // A server with no settings or an empty VersionId accepts any version. Otherwise the
            // incoming VersionId must equal the current one, which rejects settings built from an
            // older copy.
            var serverSettings = ServerContext.ServerSettings;
            if (serverSettings != null &&
                serverSettings.VersionId != Guid.Empty &&
                request.ServerSettings != null &&
                serverSettings.VersionId != request.ServerSettings.VersionId)
            {
                ProcessLogger.Logger.LogInfo("Применение серверных настроек:" + "Несовпадение версий, попытка применить устаревшую конфигурацию.");
                return new ServerRequestErrorException(Localization.Strings.ServerLib.NewServerConfigIsVersionProblem);
            }

            // Settings built with an older schema than this server's ServerSettings type are
            // rejected; an equal or newer schema passes.
            if (request.ServerSettingsSchemaVersion < SchemaVersionProvider.GetSchemaVersion(typeof(ServerSettings)))
            {
                ProcessLogger.Logger.LogInfo("Применение серверных настроек:" + "Несовпадение версий схемы, попытка применить конфигурацию с устаревшей схемой. Необходимо проверить версию конфигуратора.");
                return new ServerRequestErrorException(Localization.Strings.ServerLib.WrongServerSettingsSchema);
            }

            ProcessLogger.Logger.LogInfo("Применение серверных настроек: инициализация успешно завершена.");

            // Null signals that every check passed.
            return null;
        }

        protected override void ProcessRequestInternal(ApplyServerSettingsRequest request)
        {
            // A blocked server is unblocked before the new settings are applied.
            if (_serverStatesManager.GetState() == ServerStates.Blocked)
            {
                ProcessLogger.Logger.LogInfo("Разблокировка сервера перед применением серверных настроек");
                ServerContext.UnblockServer();
            }
            ProcessorEventJournal.LogRequest(
                this, "Примененяются новые настройки сервера.");
            ProcessLogger.Logger.LogInfo("Применение серверных настроек: запущено.");
            // The event carries the client's IP and a system-application initiator, so listeners
            // can tell where the change came from.
            ServerContext.DistributeCoreEvent(CoreEvent.CreateSystemEvent(new ServerConfigApplyEvent(ClientData.ClientIp), 
                EventInitiatorFactory.GetInitiator(SystemInitiatorTypes.SystemApp)));

            // Applies the settings stored during validation, as the last step after logging and
            // event distribution.
            ServerContext.SetNewServerSettings(_settings);
        }
    }
}
