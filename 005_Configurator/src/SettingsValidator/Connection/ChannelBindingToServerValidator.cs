/*
 * Three validators check a channel's binding to servers: the reserving server, the replication
 * server and the main server. The reserving check rejects a reserving server equal to the general
 * server. In group mode each validator reports a channel count from the binding once its server id
 * is set. For a single channel, the main-server check looks the server up by channel id and
 * compares its channel counts against the server's overall and registrator limits.
 */
using System;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;
using Configurator.Common;

namespace Configurator.SettingsValidator.Connection
{
    /// <summary>
    /// Checks the reserving server against the general server first, then reports an
    /// affected-channel count in group mode.
    /// </summary>
    internal class ChannelBindingToReservingServerValidator : ObjectValidator<ChannelBindingToServer>
    {
        private readonly IChannelToServersBinding _channelToServersBinding;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public ChannelBindingToReservingServerValidator(IChannelToServersBinding channelToServersBinding, BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelToServersBinding = channelToServersBinding;
            _basicCameraSettingsVm = basicCameraSettingsVm;
        }

        protected override ValidationResult GetValidationResult()
        {
            var generalServerId = _channelToServersBinding.GeneralServerId;
            var reservingServerId = _channelToServersBinding.ReservingServerId;

            var currentReservingServerId = reservingServerId;

            // Equality on Guid? treats two nulls as equal, so the null and Guid.Empty checks stop
            // an unset reserving server from being flagged when the general server is also unset.
            // Example: both ids equal to the same non-empty Guid gives the error; both null falls
            // through.
            if (currentReservingServerId == generalServerId && reservingServerId != null && reservingServerId != Guid.Empty)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ConnectionTab.ReservingServerError);
            }

            // Runs only after the duplicate check, so a group with a clashing server gets the
            // error rather than a count.
            if (_basicCameraSettingsVm.IsGroupSettings && reservingServerId != null)
            {
                return new ApplyingMultiChannelsValidationResult(_channelToServersBinding.GetCountOfChannelsWithEnabledReservedServer());
            }

            return ValidationResult.Empty;
        }
    }

    internal class ChannelBindingToReplicationServerValidator : ObjectValidator<ChannelBindingToServer>
    {
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
        private readonly IChannelToServersBinding _channelToServersBinding;

        public ChannelBindingToReplicationServerValidator(IChannelToServersBinding channelToServersBinding, BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelToServersBinding = channelToServersBinding;
            _basicCameraSettingsVm = basicCameraSettingsVm;
        }

        protected override ValidationResult GetValidationResult()
        {
            // Any one of these gives the empty result: single-channel mode, a null binding, or no
            // replication server id.
            if (_basicCameraSettingsVm.IsGroupSettings == false || ObjectToValidate == null || !_channelToServersBinding.ReplicationServerId.HasValue)
            {
                return ValidationResult.Empty;
            }

            return new ApplyingMultiChannelsValidationResult(_channelToServersBinding.GetCountOfChannelsWithEnabledReplicationServer());
        }
    }

    internal class ChannelBindingToServerValidator : ObjectValidator<ChannelBindingToServer>
    {
        private readonly IChannelToServersBinding _channelToServersBinding;
        private readonly bool _isGroupSettings;

        public ChannelBindingToServerValidator(IChannelToServersBinding channelToServersBinding, bool isGroupSettings)
        {
            _channelToServersBinding = channelToServersBinding;
            _isGroupSettings = isGroupSettings;
        }

        protected override ValidationResult GetValidationResult()
        {
            // Checked first because ObjectToValidate supplies both the server provider and the
            // channel id used below.
            if (ObjectToValidate == null)
            {
                return ValidationResult.Empty;
            }

            var channelServerProvider = ObjectToValidate.ChannelServerProvider;

            if (_isGroupSettings)
            {
                if (!_channelToServersBinding.GeneralServerId.HasValue)
                {
                    return ValidationResult.Empty;
                }

                return new ApplyingMultiChannelsValidationResult(_channelToServersBinding.GetCountOfChannelsWithEnabledServer());
            }

            bool hasDeviceData;
            ISecServerProvider secServerProvider = channelServerProvider.GetServerByChannelId(ObjectToValidate.ChannelId, out hasDeviceData);

            // Without device data the remaining checks are skipped, even before a missing server
            // is reported.
            if (!hasDeviceData)
            {
                return ValidationResult.Empty;
            }

            if (secServerProvider == null)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ChannelSettingsEditor.ServerIsNotSelected);
            }

            // First limit: all channels on the server against the server's overall maximum. For
            // example, 11 channels on a server allowing 10 is an error.
            int countOfAnalogChannelset = channelServerProvider.GetServerChannelsCount(secServerProvider.Id);
            int maxChannelsCount = secServerProvider.GetMaxChannelsCount();

            if (countOfAnalogChannelset > maxChannelsCount)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ConnectionTab.LicenceCountExceeded);
            }

            int countOfReceiversChannels = channelServerProvider.GetRegistratorChannelsCount(secServerProvider.Id);
            // Non-registrator channels are the server's channel count minus its registrator
            // channels, and their limit is the overall maximum minus the registrator maximum.
            // Example: a maximum of 10 with 4 for registrators leaves 6; 8 channels with 1
            // registrator gives 7 > 6, an error, while 8 with 3 gives 5, which passes.
            int countOfAnalogChannels = countOfAnalogChannelset - countOfReceiversChannels;

            int maxReceiversChannelsCount = secServerProvider.GetMaxRegistratorChannelsCount();
            int maxAnalogChannelsCount = maxChannelsCount - maxReceiversChannelsCount;

            if (countOfAnalogChannels > maxAnalogChannelsCount)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ChannelSettingsEditor.LicenseErrorForCurrentRegistratorsServer);
            }

            return ValidationResult.Empty;
        }
    }
}
