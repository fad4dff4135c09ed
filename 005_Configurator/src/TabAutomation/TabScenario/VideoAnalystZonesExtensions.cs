using System;
using System.Collections.Generic;
using Gardalor.Analysis;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>The zones that an analyst has on a channel, as the scenarios' conditions and checks offer them.</summary>
    internal static class VideoAnalystZonesExtensions
    {
        /// <summary>
        /// The zones of the analyst's channel settings, as its client part (registered by its plug-in) reads them;
        /// empty where the channel, the client part or the settings are missing.
        /// </summary>
        public static List<VideoAnalystZone> GetVideoAnalystZones(this CommonConfig config, Guid channelId, Guid analystId)
        {
            var channel = config.ChannelsConfig.GetChannel(channelId);
            PluginDefinition clientPlugin;
            byte[] settings;
            if (channel == null || channel.AnalystsSettings == null
                || !channel.AnalystsSettings.TryGetValue(analystId, out settings) || settings == null
                || !PluginManager.Instance.AvailableClientPlugins.TryGetValue(analystId, out clientPlugin))
            {
                return new List<VideoAnalystZone>();
            }

            var client = (IVideoAnalystClient)Activator.CreateInstance(clientPlugin.PluginType);
            return client.GetZones(SettingsSerializer.DeserializeChannelSettings(settings)) ?? new List<VideoAnalystZone>();
        }
    }
}
