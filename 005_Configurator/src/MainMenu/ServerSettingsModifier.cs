/*
 * Opens a modal server settings window initialized with the given server id, replication flag,
 * config, credentials and disabled-feature info, and returns once the user closes it.
 */
using System;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabServers;

namespace Configurator.MainMenu
{
    /// <inheritdoc />
    internal class ServerSettingsModifier : IServerSettingsModifier
    {
        /// <inheritdoc />
        public void ChangeServerSettings(
            Guid serverId,
            bool? isReplicationServer,
            CommonConfig config,
            Credentials credentials,
            DisabledFeaturesInfo disabledFeaturesInfo)
        {
            var serverSettingsWindow = new ServerSettingsWindow();

            serverSettingsWindow.Initialize(serverId, isReplicationServer, config, credentials, disabledFeaturesInfo);

            // ShowDialog blocks until the window closes. Its result is not used, so callers learn
            // nothing from this method about what the user did.
            serverSettingsWindow.ShowDialog();
        }
    }
}
