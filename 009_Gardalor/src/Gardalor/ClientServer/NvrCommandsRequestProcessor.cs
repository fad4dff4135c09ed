/*
 * Carries out remote control commands for the server: restart, system restart, shutdown and
 * licence installation. _ValidateRequestSafe first checks that the current server edition supports
 * the command, then requires superuser or configure rights. ProcessRequestInternal hands the
 * actual work to a pool thread or a dedicated thread and returns at once, without waiting for the
 * process to stop.
 */
using System;
using System.Threading;
using Gardalor.Config;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    public class NvrCommandsRequestProcessor : RequestProcessor<NvrCommandsRequest>
    {
        #region private members
        private readonly AppTerminator _appTerminator;
        private readonly IAuthorizator _authorizator;
        private readonly SystemControlService _systemControlService;
        #endregion

        #region public methods
        public NvrCommandsRequestProcessor(PlatformServicesProvider platformServicesProvider, AppTerminator appTerminator, IAuthorizator authorizator)
        {
            _appTerminator = appTerminator;
            _authorizator = authorizator;
            _systemControlService = platformServicesProvider.GetSystemControlService();
        }

        public override string ToString()
        {
            return "NvrCommandsRequestProcessor";
        }

        protected override Exception _ValidateRequestSafe(NvrCommandsRequest request)
        {
            // The edition check runs before authentication, so an unsupported command is refused
            // without an anti-flood check. An unknown command type is thrown, not returned.
            switch (request.CommandType1)
            {
                case NvrCommandsRequest.CommandType.Restart:
                case NvrCommandsRequest.CommandType.Shutdown:
                case NvrCommandsRequest.CommandType.Restart2:
                    if (!LtvGorizontEditionCapabilities.IsSupportRestart(LtvGorizontEditionCapabilities.GetCurrentServerEdition()))
                        return new Exception("Перезагрузка не поддерживается.");
                    break;
                case NvrCommandsRequest.CommandType.UpdateLicense:
                    if (!LtvGorizontEditionCapabilities.IsSupportInstallLicence(LtvGorizontEditionCapabilities.GetCurrentServerEdition()))
                        return new Exception("Установка лицензии не поддерживается.");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Either superuser authentication or configure rights is enough. A failure counts
            // toward anti-flood and returns an access-denied exception naming this type.
            if (_authorizator.AuthenticateSuperUser(request.AuthInfo) ||
                _authorizator.CanConfigure(request.AuthInfo))
                return null;

            CheckAntiFloodWhenIncorrectLoginOrPassword();
            return new ServerAccessDeniedException(GetType().Name);
        }

        protected override void ProcessRequestInternal(NvrCommandsRequest request)
        {
            if (request.CommandType1 == NvrCommandsRequest.CommandType.Restart)
            {
                // Exit2(0) runs even when Shutdown throws, because the inner catch only logs the
                // error.
                ThreadPool.QueueUserWorkItem(f =>
                    {
                        try
                        {
                            try
                            {
                                _appTerminator.Shutdown(12, "");
                            }
                            catch (Exception exc)
                            {
                                Logger.LogException(exc, "nvr8659238");
                            }
                            ApplicationLifetime.Exit2(0);
                        }
                        catch (Exception exc)
                        {
                             Logger.LogException(exc, "nvreiwoqqp");
                        }
                    }
                    );
                return;
            }
            if (request.CommandType1 == NvrCommandsRequest.CommandType.Restart2)
            {
                ThreadPool.QueueUserWorkItem(f =>
                    {
                        try
                        {
                            // The terminator's working function is switched to the system restart
                            // before Shutdown is called; this order is the same for Shutdown
                            // below.
                            _appTerminator.SwitchWorkingFunction(() =>_systemControlService.ForceRestart());
                            
                            _appTerminator.Shutdown(0, "");
                        }
                        catch (Exception exc)
                        {
                            Logger.LogException(exc, "fsdkdfodo");
                        }
                    }
                    );
                return;
            }
            if (request.CommandType1 == NvrCommandsRequest.CommandType.Shutdown)
            {
                ThreadPool.QueueUserWorkItem(f =>
                    {
                        try
                        {
                            _appTerminator.SwitchWorkingFunction(() =>_systemControlService.ForceShutdown());

                            _appTerminator.Shutdown(0, "");
                        }
                        catch (Exception exc)
                        {
                            Logger.LogException(exc, "Ошибка при выключении NVR");
                        }
                    }
                    );
                return;
            }
            if (request.CommandType1 == NvrCommandsRequest.CommandType.UpdateLicense)
            {
                // A null Bytes does nothing and reports no error.
                if (request.Bytes != null)
                {
                    // The licence bytes are passed as the thread's state object and cast back
                    // inside. If writing the file fails, Shutdown is skipped but Exit2(0) still
                    // runs.
                    ThreadUtils.StartThread(obj =>
                        {
                            try
                            {
                                var bytes = obj as byte[];

                                try
                                {
                                    FileHelper.WriteAllBytes(LogDirectoryProvider.GetLicenseClientFilePath(), bytes);
                                    _appTerminator.Shutdown(12, "");
                                }
                                catch (Exception exc)
                                {
                                    Logger.LogException(exc, "nvrdfdfie");
                                }
                                ApplicationLifetime.Exit2(0);
                            }
                            catch (Exception exc)
                            {
                                Logger.LogException(exc, "nvrfsddodfo");
                            }
                        }, request.Bytes, "Licence Update Thread");
                }
            }
        }
        #endregion
    }
}
