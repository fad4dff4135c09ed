/*
 * Automatically redistributes channel-to-server bindings held in the shared config, and can roll
 * them back. Each attempt first copies the current bindings, then detaches every channel from its
 * general, reserving and replication servers. It then lets the auto-binder check for unbound
 * channels. The binder reports problems through ErrorDetected, and they are collected into one
 * list. Binding runs only if that check reported nothing. RestoreCamerasBindings puts the copy
 * back. Binding to reserving servers is a separate async step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabApplying;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;

namespace Configurator.TabServers.MultiServerInfo
{
    /// <summary>
    /// Логика автораспределения лицензионных камер между серверами СКРТ.
    /// </summary>
    class AutoCamerasDistributionLogic
    {
        #region Fields

        private readonly CommonConfig _commonConfig;
        private readonly IChannelServerProvider _channelServerProvider;
        private readonly List<string> _bindingErrors;
        readonly LicChannelsToServersAutoBinder _autoBinder;
        /// <summary>
        /// Bindings as they were before the latest attempt; replaced at the start of each
        /// TryAutoDistributeCamerasBetweenServers call.
        /// </summary>
        private Dictionary<Guid, ChannelBindings> _initialBindings;
        #endregion

        #region Constructors

        public AutoCamerasDistributionLogic(CommonConfig commonConfig,
            IChannelServerProvider channelServerProvider)
        {
            _bindingErrors = new List<string>();
            _commonConfig = commonConfig;
            _channelServerProvider = channelServerProvider;
            // Taken here as well, so RestoreCamerasBindings has bindings to restore even before
            // any attempt.
            _initialBindings = new Dictionary<Guid, ChannelBindings>(_commonConfig.ChannelsBindings);
            _autoBinder = new LicChannelsToServersAutoBinder(commonConfig);
            // Routes every binder error into _bindingErrors for as long as this object holds the
            // binder.
            _autoBinder.ErrorDetected += OnErrorDetected;
        }
        #endregion


        #region Public methods

        public bool TryAutoDistributeCamerasBetweenServers(out List<string> bindingErrors)
        {
            // The copy is retaken before ClearBindings, so a restore undoes both the clearing and
            // the binding of this attempt.
            _initialBindings = new Dictionary<Guid, ChannelBindings>(_commonConfig.ChannelsBindings);
            _bindingErrors.Clear();
            ClearBindings();

            // The check below relies on errors arriving through ErrorDetected during this call;
            // for example, two errors here skip binding and the method returns false with two
            // strings.
            _autoBinder.CheckUnbindedChannels();

            if (!_bindingErrors.Any())
            {
                _autoBinder.BindChannelsToServersAutomatic();
            }

            // The caller gets a copy holding errors from both steps; true only when neither
            // reported anything.
            bindingErrors = new List<string>(_bindingErrors);
            return !bindingErrors.Any();
        }


        /// <summary>
        /// Takes no snapshot and clears nothing; it only awaits the binder's reserving-server
        /// binding.
        /// </summary>
        public async Task DistributeCamerasBetweenReservedServersAsync()
        {
            await _autoBinder.BindChannelsToReservingServersAutomaticallyAsync();
        }

        /// <summary>
        /// Восстановить распределение камер между серверами СКРТ.
        /// </summary>
        public void RestoreCamerasBindings()
        {
            // Undoes every change made since the last copy was taken.
            _commonConfig.ChannelsBindings = _initialBindings;
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Очищает привязки камер к серверам СКРТ.
        /// </summary>
        private void ClearBindings()
        {
            // Detach helper over all of the config's security channels.
            var multiChannelToServersBinding =
                new MultiChannelToServersBinding(
                    _commonConfig, _commonConfig.ChannelsConfig.SecChannels.ToList(), _channelServerProvider);

            foreach (var channelBinding in _commonConfig.ChannelsBindings.Keys)
            {
                Guid serverId = _commonConfig.ChannelsBindings[channelBinding].ServerId;
                // Guid.Empty means the channel has no server in this role, so there is nothing to
                // detach.
                if (serverId != Guid.Empty)
                {
                    // The helper's server id is set before each detach, since the detach call
                    // takes only the channel key.
                    multiChannelToServersBinding.GeneralServerId = serverId;
                    multiChannelToServersBinding.DetachChannelFromGeneralServer(channelBinding);
                }

                serverId = _commonConfig.ChannelsBindings[channelBinding].ReservedServerId;
                if (serverId != Guid.Empty)
                {
                    multiChannelToServersBinding.ReservingServerId = serverId;
                    multiChannelToServersBinding.DetachChannelFromReservingServer(channelBinding);
                }

                serverId = _commonConfig.ChannelsBindings[channelBinding].ReplicationServerId;
                if (serverId != Guid.Empty)
                {
                    multiChannelToServersBinding.ReplicationServerId = serverId;
                    multiChannelToServersBinding.DetachChannelFromReplicationServer(channelBinding);
                }
            }
        }

        private void OnErrorDetected(string errorString)
        {
            _bindingErrors.Add(errorString);
        }

        #endregion
    }
}
