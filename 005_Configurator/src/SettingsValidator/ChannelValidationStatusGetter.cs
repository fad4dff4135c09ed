/*
 * Runs the basic checks for one channel of a CommonConfig and folds them into a single result:
 * archive recording, analysis, device address, server binding and device model.
 * GetValidationResult stores the server provider, builds fresh validators bound to the channel's
 * settings, and feeds them the current values. It then asks ValidationResultsHelper for a combined
 * status and text. The validators report through their ValidationStatusChanged events into one
 * shared list, which GetValidationResults exposes. The calls must run in this order, because
 * UpdateValidators uses the fields that InitializeValidators fills and the provider stored first.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.Common;
using Configurator.SettingsValidator.Archive;
using Configurator.SettingsValidator.Connection;
using Configurator.SettingsValidator.MotionDetection;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.Validators;
using Localization.Strings.Configurator;
using ValidationResult = GUISDK.Validators.ValidationResult;

namespace Configurator.SettingsValidator
{
    internal class ChannelValidationStatusGetter : IValidationResultProvider
    {
        public event Action ValidationResultChanged;

        /// <summary>
        /// Filled only by OnValidationStatusChanged, which appends each result a validator reports.
        /// The list is returned as is.
        /// </summary>
        private readonly List<ValidationResult> _validationResults = new List<ValidationResult>();

        private ArchiveRecTempValidator _archiveRecTempValidator;
        private ChannelBindingToServerValidator _serverValidator;
        private IChannelServerProvider _channelServerProvider;
        private StringValidator _ipValidator;
        private GuidValidator _modelValidator;
        private AnalyseTempValidator _analyseTempValidator;

        public ValidationResult GetValidationResult(CommonConfig commonConfig,
            Guid channelId,
            IChannelServerProvider channelServerProvider)
        {
            _channelServerProvider = channelServerProvider;
            InitializeValidators(commonConfig, channelId);
            UpdateValidators(commonConfig, channelId);
            return GetValidationResult();
        }

        public List<ValidationResult> GetValidationResults()
        {
            return _validationResults;
        }

        /// <summary>
        /// The false arguments make the archive, analysis and server-binding validators take their
        /// single-channel path. For AnalyseTempValidator, that means an unset or zero AnalyzeTemp
        /// is an Error.
        /// </summary>
        private void InitializeValidators(CommonConfig commonConfig, Guid channelId)
        {
            var secChannel = commonConfig.ChannelsConfig.GetChannel(channelId);
            var channelMotionDetectionSettings = new ChannelMotionDetectionSettings(secChannel);
            var channelArchiveSettings = new ChannelArchiveSettings(secChannel);
            var channelToServersBinding = new OneChannelToServersBinding(commonConfig, channelId);

            _archiveRecTempValidator = new ArchiveRecTempValidator(channelArchiveSettings, false);
            _archiveRecTempValidator.ValidationStatusChanged += OnValidationStatusChanged;

            _analyseTempValidator = new AnalyseTempValidator(channelMotionDetectionSettings, false);
            _analyseTempValidator.ValidationStatusChanged += OnValidationStatusChanged;

            _ipValidator = new StringValidator(Localization.Strings.Configurator.ChannelSettingsEditor.DeviceAddressNotSpecified);
            _ipValidator.ValidationStatusChanged += OnValidationStatusChanged;

            _serverValidator = new ChannelBindingToServerValidator(channelToServersBinding, false);
            _serverValidator.ValidationStatusChanged += OnValidationStatusChanged;

            _modelValidator = new GuidValidator(Localization.Strings.Configurator.ChannelSettingsEditor.ModelNotSelected);
            _modelValidator.ValidationStatusChanged += OnValidationStatusChanged;
        }

        /// <summary>
        /// The channel is fetched again here, so the values checked are the ones in commonConfig at
        /// the time of this call.
        /// </summary>
        private void UpdateValidators(CommonConfig commonConfig, Guid channelId)
        {
            var secChannel = commonConfig.ChannelsConfig.GetChannel(channelId);
            string ip = secChannel.Ip;
            Guid devTypeId = secChannel.DevTypeId;

            // An empty address and an empty model Guid become Errors, carrying the messages given
            // to the validators' constructors.
            _ipValidator.UpdateValidationObject(ip);
            _modelValidator.UpdateValidationObject(devTypeId);

            var channelBindingToServer = new ChannelBindingToServer(channelId, _channelServerProvider);
            _serverValidator.UpdateValidationObject(channelBindingToServer);
            // These two validators take no argument; they already hold the settings objects built
            // in InitializeValidators.
            _analyseTempValidator.UpdateValidationObject();
            _archiveRecTempValidator.UpdateValidationObject();
        }

        private ValidationResult GetValidationResult()
        {
            var validationStatus = ValidationResultsHelper.GetValidationStatus(this);
            string validationResult = ValidationResultsHelper.GetValidationText(this);
            var result = new ValidationResult(validationStatus, validationResult);

            return result;
        }

        private void OnValidationStatusChanged(ValidationResult validationResult)
        {
            _validationResults.Add(validationResult);
        }
    }
}
