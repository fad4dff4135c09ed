using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.Config;
using Gardalor.Util;

namespace Gardalor.GUI
{
    /// <summary>
    /// The system's configuration as the client's plug-ins read it: the tree of objects and channels, the plans, and
    /// the plug-ins' settings (general ones of the configuration, a channel's own of the channel), deserialized.
    /// </summary>
    public class ClientPluginsConfigReader : IPluginsConfigReader
    {
        private readonly ICommonConfigReader _commonConfigReader;

        public ClientPluginsConfigReader(ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            _commonConfigReader = commonConfigReader;
        }

        private CommonConfig Config
        {
            get { return _commonConfigReader.GetCommonConfig(); }
        }

        public bool ConfigExists
        {
            get { return Config != null; }
        }

        public ISecObjectDescription RootSecObjectDescription
        {
            get { return Config == null ? null : Config.ChannelsConfig.RootSecObject; }
        }

        public bool IsChannelExist(Guid channelId)
        {
            return FindChannel(channelId) != null;
        }

        /// <summary>The plug-in's general settings, or null when the configuration has none.</summary>
        public object FindGeneralPluginSettings(Guid pluginId)
        {
            var config = Config;
            byte[] settings;
            return config != null && config.PluginSettings.TryGetValue(pluginId, out settings) ? Deserialize(settings) : null;
        }

        /// <summary>The plug-in's general settings with its settings for the channel (as an analyst, else as an event processor).</summary>
        public PluginSettings GetFullPluginSettingsForChannel(Guid pluginId, Guid channelId)
        {
            var result = new PluginSettings { generalSettings = FindGeneralPluginSettings(pluginId) };
            var config = Config;
            var channel = config == null ? null : config.ChannelsConfig.GetChannel(channelId);
            byte[] settings;
            if (channel != null && (channel.AnalystsSettings.TryGetValue(pluginId, out settings) || channel.EventProcessorsSettings.TryGetValue(pluginId, out settings)))
                result.channelSpecificSettings = Deserialize(settings);
            return result;
        }

        public IChannelDescription FindChannel(Guid channelGuid)
        {
            var config = Config;
            return config == null ? null : config.ChannelsConfig.GetChannel(channelGuid);
        }

        public IEnumerable<IChannelDescription> GetChannels()
        {
            var root = RootSecObjectDescription;
            return root == null ? Enumerable.Empty<IChannelDescription>() : root.GetAllChildrenChannelDescriptions();
        }

        public IEnumerable<IPlanDescription> GetPlans()
        {
            var config = Config;
            return config == null || config.Plans == null
                ? Enumerable.Empty<IPlanDescription>()
                : config.Plans.Select(p => (IPlanDescription)new PlanDescription(p)).ToList();
        }

        /// <summary>Every object of the tree below the root.</summary>
        public IEnumerable<ISecObjectDescription> GetSecObjects()
        {
            var objects = new List<ISecObjectDescription>();
            var root = RootSecObjectDescription;
            if (root != null)
                AddChildren(root, objects);
            return objects;
        }

        private static void AddChildren(ISecObjectDescription parent, List<ISecObjectDescription> objects)
        {
            foreach (var child in parent.ChildObject ?? new List<ISecObjectDescription>())
            {
                objects.Add(child);
                AddChildren(child, objects);
            }
        }

        private static object Deserialize(byte[] settings)
        {
            return settings == null || settings.Length == 0 ? null : SerializationHelper.Deserialize(settings);
        }

        /// <summary>A plan as the plug-ins see it: its picture is in the client's folder of plan pictures.</summary>
        private sealed class PlanDescription : IPlanDescription
        {
            private readonly Plan _plan;

            public PlanDescription(Plan plan)
            {
                _plan = plan;
            }

            public Guid ImageId
            {
                get { return _plan.ImageId; }
            }

            public string Name
            {
                get { return _plan.Name; }
            }

            public string GetFullPathToImage()
            {
                return Path.Combine(new ClientConfigRootPathProvider().ConfigPaths, "Plans", _plan.ImageId.ToString());
            }

            [Obsolete("GetSource is deprecated. Don't use!")]
            public object GetSource()
            {
                return _plan;
            }
        }
    }
}
