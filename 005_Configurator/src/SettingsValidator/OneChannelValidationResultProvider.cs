/*
 * Gives the validation state of one channel by combining its connection-test status with the
 * configuration checks of ChannelValidationStatusGetter. GetValidationResults builds fresh
 * validators on every call and returns two results: the test result first, then the combined
 * configuration result. GetValidationResult merges them through ValidationResultsHelper.
 */
using Gardalor.Config;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.SettingsValidator.Connection;
using Configurator.TabCameras.TestConnection;
using System;
using System.Collections.Generic;
using ValidationResult = GUISDK.Validators.ValidationResult;


namespace Configurator.SettingsValidator
{
    internal class OneChannelValidationResultProvider : IValidationResultProvider
    {
        private readonly Guid _channelId;
        private readonly CommonConfig _commonConfig;
        private readonly IChannelsTestingStatusStorage _channelsTestingStatusStorage;
        private readonly IChannelServerProvider _channelServerProvider;


        public OneChannelValidationResultProvider(
            Guid channelId,
            CommonConfig commonConfig,
            IChannelsTestingStatusStorage channelsTestingStatusStorage,
            IChannelServerProvider channelServerProvider)
        {
            _channelId = channelId;
            _commonConfig = commonConfig;
            _channelsTestingStatusStorage = channelsTestingStatusStorage;
            _channelServerProvider = channelServerProvider;
        }

        public event Action ValidationResultChanged;

        public List<ValidationResult> GetValidationResults()
        {
            var result = new List<ValidationResult>();
            // The test validator's result starts from the status stored for this channel in the
            // testing storage.
            var testValidator = new ChannelTestValidator();
            ChannelConnectionTestStatus testStatus =
                _channelsTestingStatusStorage.GetChannelTestingStatus(_channelId);
            testValidator.SetInitialTestingStatus(testStatus);

            // A new getter is created on each call, so results collected by an earlier call are
            // not mixed in.
            var messageValidators = new ChannelValidationStatusGetter();
            ValidationResult messageValidationResult =
                messageValidators.GetValidationResult(_commonConfig, _channelId, _channelServerProvider);

            result.Add(testValidator.GetTestValidationResult());
            result.Add(messageValidationResult);

            return result;
        }

        /// <summary>
        /// ValidationResultsHelper works out the status and the text separately from this provider,
        /// and they are packed into one result.
        /// </summary>
        public ValidationResult GetValidationResult()
        {
            GUISDK.ValidationStatus validationStatus = ValidationResultsHelper.GetValidationStatus(this);
            string validationText = ValidationResultsHelper.GetValidationText(this);
            return new ValidationResult(validationStatus, validationText);
        }
    }
}
