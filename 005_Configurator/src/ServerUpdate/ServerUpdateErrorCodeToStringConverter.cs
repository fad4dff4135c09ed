/*
 * Turns one server's update error code, looked up by id in the overall update status, into a
 * localized message for display. A missing status or id yields an empty string, and so does
 * NoError. Several codes share one message.
 */
using System;
using System.Linq;
using Gardalor.ServerUpdate;
using GUISDK;
using Strings = Localization.Strings.Configurator;

namespace Configurator.ServerUpdate
{
    internal class ServerUpdateErrorCodeToStringConverter : MultiValueConverter<OverallUpdateStatus, Guid?, String>
    {
        protected override string Convert(OverallUpdateStatus updateStatus, Guid? serverId)
        {
            if (updateStatus == null)
            {
                return string.Empty;
            }
            if (serverId == null)
            {
                return string.Empty;
            }
            // An id that is not in ServersUpdateInfo throws instead of showing an empty message.
            var serverUpdateInfo = updateStatus.ServersUpdateInfo.FirstOrDefault(info => info.ServerId == serverId);
            if (serverUpdateInfo == null)
            {
                throw new ArgumentNullException("Неверный id сервера.");
            }
            var errorCode = serverUpdateInfo.Error;
            switch (errorCode)
            {
                case ServerUpdateErrors.NoError:
                    return string.Empty;
            
                case ServerUpdateErrors.ErrorCreateBackup:
                    return Strings.ServerUpdate.ErrorCreateBackup;

                case ServerUpdateErrors.UpdatePacketCorrupted:
                    return Strings.ServerUpdate.ErrorUpdatePacketUncorrect;

                // Both launch failures, including the one after a client update, show the same
                // message.
                case ServerUpdateErrors.ErrorLaunchProgramm:
                case ServerUpdateErrors.ErrorLaunchUpdaterAfterClientUpdate:
                    return Strings.ServerUpdate.ErrorLaunchProgramm;

                case ServerUpdateErrors.ErrorStopServer:
                    return Strings.ServerUpdate.ErrorStopServer;
                
                // Both already-started codes show the in-update message.
                case ServerUpdateErrors.UpdatePacketAlreadyStarted:
                case ServerUpdateErrors.ErrorAlreadyStarted:
                    return Strings.ServerUpdate.ErrorInUpdate;
                
                // Any code without a case above throws, so a new ServerUpdateErrors member needs
                // its own case before it can reach this converter.
                default:
                    throw new ArgumentOutOfRangeException("errorCode", errorCode, null);
            }
        }
    }
}
