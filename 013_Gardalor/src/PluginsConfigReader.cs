/*
 * Reads the plugin configuration: channels, plans, security objects and per-plugin settings.
 * PluginSettings holds channel-specific and general settings typed as object, so their real types
 * are known only to the code that reads them; PluginEnvironment adds the channel's
 * AnalystEnvironment.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis;

namespace Gardalor
{
    public interface IPluginsConfigReader
    {
        bool ConfigExists { get; }
        ISecObjectDescription RootSecObjectDescription { get; }

        bool IsChannelExist(Guid channelId);
        object FindGeneralPluginSettings(Guid pluginId);
        PluginSettings GetFullPluginSettingsForChannel(Guid pluginId, Guid channelId);
        IChannelDescription FindChannel(Guid channelGuid);
        IEnumerable<IChannelDescription> GetChannels();
        IEnumerable<IPlanDescription> GetPlans();
        IEnumerable<ISecObjectDescription> GetSecObjects();

    }

    public struct PluginEnvironment
    {
        public PluginSettings pluginSettings;
        public AnalystEnvironment channelSettings;
    }

    public struct PluginSettings
    {
        public object channelSpecificSettings;
        public object generalSettings;
    }
}
