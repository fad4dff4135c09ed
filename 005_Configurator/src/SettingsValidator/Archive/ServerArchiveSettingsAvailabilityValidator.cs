/*
 * Warns when no server is found for a channel's archive settings. The channel id comes from the
 * general settings behind the archive settings, and the server is looked up by that id. A missing
 * server gives a warning, while any server found gives an information result with an empty
 * message.
 */
using System;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Archive
{
    class ServerArchiveSettingsAvailabilityValidator : Validator
    {
        private readonly IChannelArchiveSettings _channelArchiveSettings;
        private readonly IChannelServerProvider _channelServerProvider;

        public ServerArchiveSettingsAvailabilityValidator(IChannelArchiveSettings channelArchiveSettings, IChannelServerProvider channelServerProvider)
        {
            _channelArchiveSettings = channelArchiveSettings;
            _channelServerProvider = channelServerProvider;
        }

        protected override ValidationResult GetValidationResult()
        {
            Guid channelId = _channelArchiveSettings.ChannelGeneralSettings.Id;
            bool hasServerData;
            // Whether the returned server is null is the only thing that decides the outcome
            // below.
            var serverArchiveSettings = _channelServerProvider.GetServerByChannelId(channelId, out hasServerData);

            if (serverArchiveSettings != null)
            {
                return new ValidationResult(ValidationStatus.Information, string.Empty);
            }

            return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ChannelSettingsEditor.GeneralServerIsEmptyHelp);
        }
    }
}
