/*
 * Stores plugin settings as byte arrays keyed by plugin Guid, with get, replace, add-empty and
 * clear calls. It also builds a SettingsHost from analytics settings, server info and a plugin
 * definition.
 */
using System;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCameras.TabAnalyze
{
    internal interface IPluginSettings
    {
        byte[] GetPluginSettings(Guid pluginId);
        void ReplacePluginSettings(Guid pluginId, byte[] newData);
        void AddEmptyPluginSettings(Guid pluginId);
        void ClearPluginSettings(Guid pluginId);

        SettingsHost CreateSettingsHost(
            IChannelAnalyticsSettings channelAnalyticsSettings,
            ConfiguratorServerInfo configuratorServerInfo,
            IChannelServerProvider channelServerProvider,
            PluginDefinition pDef,
            ICommonConfigReader commonConfigReader);
    }
}
