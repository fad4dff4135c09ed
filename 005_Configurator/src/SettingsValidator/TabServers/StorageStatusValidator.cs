/*
 * Turns a server's storage status into a hint; for a disconnected storage it also uses the
 * server's on/off status. Connect and Main give the empty result, and the other handled states
 * give Warnings.
 */
using Configurator.TabServers.ListServers;
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.SettingsValidator.TabServers
{
    internal class StorageStatusValidator : ObjectValidator<ServerItemVm>
    {
        protected override ValidationResult GetValidationResult()
        {
            ServerItemVm server = ObjectToValidate;
            ServerStorageStatus storageStatus = server.ServerStorageStatus;

            switch (storageStatus)
            {
                case ServerStorageStatus.Connect:
                    return GetEmptyValidationResult();
                case ServerStorageStatus.Main:
                    return GetEmptyValidationResult();
                case ServerStorageStatus.NeedUpdate:
                    var serverVer = new System.Version(global::ApplicationVersionInfo.GetInstance().GetVersionString());
                    string serverVerString = serverVer.Major + "." + serverVer.Minor;
                    string message = string.Format(ServersTab.NeedUpdate, serverVerString);
                    ValidationResult validationResult = new ValidationResult(ValidationStatus.Warning, message);
                    return validationResult;
                case ServerStorageStatus.Disconnect:
                    // A disconnected storage on a server that is not connected gets
                    // TryFixDisconnectError; on a connected server it gets NeedTryFixServer.
                    if (server.ServerOnOffStatus != ServerOnOffStatus.Connect)
                        return new ValidationResult(ValidationStatus.Warning, ServersTab.TryFixDisconnectError);
                    else
                        return new ValidationResult(ValidationStatus.Warning, ServersTab.NeedTryFixServer);
                default:
                    return GetEmptyValidationResult();

            }

        }
    }
}
