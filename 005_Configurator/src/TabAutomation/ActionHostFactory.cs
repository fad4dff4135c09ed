using System;
using System.Collections.Generic;
using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>
    /// Makes the hosts that the configurator hands the scenarios' and tasks' actions (IAction.Initialize): the
    /// channel the action belongs to, from the configuration being edited, and a store of the action's objects.
    /// The constructor sets the configuration's reader at start.
    /// </summary>
    internal static class ActionHostFactory
    {
        private static ICommonConfigReader _commonConfigReader;

        public static void Initialize(ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        public static IActionHost Create(Guid channelId)
        {
            return new ConfiguratorActionHost(channelId);
        }

        private class ConfiguratorActionHost : IActionHost
        {
            private readonly Guid _channelId;
            private readonly Dictionary<Guid, object> _objects = new Dictionary<Guid, object>();

            public ConfiguratorActionHost(Guid channelId)
            {
                _channelId = channelId;
            }

            /// <summary>The channel's name and address; null where it is not in the configuration.</summary>
            public RawChannelInfo GetChannelInfo()
            {
                var config = _commonConfigReader == null ? null : _commonConfigReader.GetCommonConfig();
                var channel = config == null ? null : config.ChannelsConfig.GetChannel(_channelId);
                return channel == null ? null : new RawChannelInfo(channel.Id, channel.Name, channel.Ip);
            }

            public void SaveObject(Guid id, object obj)
            {
                _objects[id] = obj;
            }

            public object GetObject(Guid id)
            {
                object savedObject;
                return _objects.TryGetValue(id, out savedObject) ? savedObject : null;
            }
        }
    }

    /// <summary>Hands the program's own actions (<see cref="InternalAction"/>) the client's services once they are made.</summary>
    internal static class ActionDependencyInjector
    {
        /// <summary>Does nothing for a null action (one that is not an internal action).</summary>
        public static void InjectDependencies(InternalAction action)
        {
            if (action == null)
                return;
            action.ClientToolSet = PluginManager.Instance.ClientToolSet;
        }
    }
}
