/*
 * Maps a server's on/off status to a hint. Connected, or any unlisted status, gives the empty
 * result. Each problem state (disconnected, licence error, incorrect config or corrupted archive
 * files) gives a Warning with its own text.
 */
using Configurator.TabServers.ListServers;
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.SettingsValidator.TabServers
{
    internal class ServerStatusValidator : ObjectValidator<ServerOnOffStatus>
    {
        protected override ValidationResult GetValidationResult()
        {
            switch (ObjectToValidate)
            {
                case ServerOnOffStatus.Connect:
                    return GetEmptyValidationResult();
                case ServerOnOffStatus.Disconnect:
                    return new ValidationResult(ValidationStatus.Warning, ServersTab.ServerDisconnectError);
                case ServerOnOffStatus.LicenceError:
                    return new ValidationResult(ValidationStatus.Warning, ServersTab.ServerLicenseError);
                // IncorrectConfig is shown with the ServerBlockedError text.
                case ServerOnOffStatus.IncorrectConfig:
                    return new ValidationResult(ValidationStatus.Warning, ServersTab.ServerBlockedError);
                case ServerOnOffStatus.ArchiveFilesCorrupted:
                    return new ValidationResult(ValidationStatus.Warning, ServersTab.ServerArchiveError);
                // Any status not listed above shows no hint.
                default:
                    return GetEmptyValidationResult();
            }
        }
    }
}
