/*
 * Keeps two per-channel maps in memory, both keyed by channel id: one holds the outcome of the
 * last connection test and the other the last settings validation result. InitAllStatusesAsync
 * fills them on a worker thread for every channel in the config. Later calls add channels, change
 * test outcomes or recompute validation. The getters fall back to NotYetRun and an empty result
 * for ids that were never entered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.Common;
using GUISDK.Validators;

namespace Configurator.MainMenu
{
    internal class ChannelsTestingStatusStorage : IChannelsTestingStatusStorage
    {
        #region Fields

        private readonly CommonConfig _config;
        private readonly IChannelServerProvider _channelServerProvider;
        /// <summary>
        /// Holds only ids entered by InitAllStatusesAsync or AddNewChannel;
        /// ChangeChannelTestingStatus ignores any other id.
        /// </summary>
        private readonly Dictionary<Guid, TabCameras.TestConnection.ChannelConnectionTestStatus> _camerasWithTestingStatus =
            new Dictionary<Guid, TabCameras.TestConnection.ChannelConnectionTestStatus>();
        private readonly Dictionary<Guid, ValidationResult> _camerasWithValidationStatus = new Dictionary<Guid, ValidationResult>();

        #endregion

        #region Constructor

        public ChannelsTestingStatusStorage(CommonConfig config, IChannelServerProvider channelServerProvider)
        {
            _config = config;
            _channelServerProvider = channelServerProvider;
        }

        #endregion

        #region Methods

        public async Task InitAllStatusesAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    foreach (var channel in _config.ChannelsConfig.SecChannels)
                    {
                        // The test status is entered before validation runs because this storage
                        // is handed to the validator. An id already present makes Add throw, which
                        // stops the loop for the remaining channels and is only logged.
                        _camerasWithTestingStatus.Add(channel.Id, TabCameras.TestConnection.ChannelConnectionTestStatus.Success);
                        this.UpdateChannelValidationStatus(channel.Id);
                    }
                }
                catch (Exception ex)
                {
                    global::ErrorLog.Write(ex, "error while init all channels validation statuses");
                }
            });
        }

        public void UpdateChannelValidationStatus(Guid channelId)
        {
            // Validation is rebuilt from the current config on each call and overwrites the stored
            // result.
            var validationResultProvider = new SettingsValidator.OneChannelValidationResultProvider(channelId, _config, this, _channelServerProvider);
            var channelValidationResult = validationResultProvider.GetValidationResult();
            _camerasWithValidationStatus[channelId] = channelValidationResult;
            // A disabled channel is treated as tested successfully, replacing any failure recorded
            // for it.
            if (_config.ChannelsConfig.GetChannel(channelId).IsDisabled)
            {
                _camerasWithTestingStatus[channelId] = TabCameras.TestConnection.ChannelConnectionTestStatus.Success;
            }
        }

        public void AddNewChannel(Guid channelId)
        {
            // An existing test status is kept, so re-adding a channel only refreshes its
            // validation.
            if (!_camerasWithTestingStatus.ContainsKey(channelId))
            {
                _camerasWithTestingStatus.Add(channelId, TabCameras.TestConnection.ChannelConnectionTestStatus.Success);
            }
            UpdateChannelValidationStatus(channelId);
        }

        public void ChangeChannelTestingStatus(Guid channelId, TabCameras.TestConnection.ChannelConnectionTestStatus newStatus)
        {
            if (_camerasWithTestingStatus.ContainsKey(channelId))
            {
                _camerasWithTestingStatus[channelId] = newStatus;
            }
        }

        public ValidationResult GetChannelValidationResult(Guid channelId)
        {
            if (_camerasWithValidationStatus.ContainsKey(channelId))
            {
                return _camerasWithValidationStatus[channelId];
            }

            return ValidationResult.Empty;
        }

        public TabCameras.TestConnection.ChannelConnectionTestStatus GetChannelTestingStatus(Guid channelId)
        {
            if (_camerasWithTestingStatus.ContainsKey(channelId))
            {
                return _camerasWithTestingStatus[channelId];
            }

            return TabCameras.TestConnection.ChannelConnectionTestStatus.NotYetRun;
        }

        #endregion
    }
}
