using System;
using System.Collections.Generic;
using Gardalor.Action_;

namespace Configurator.TabAutomation.TabSchedule
{
    /// <summary>The action types that run on the server, by their type's Guid.</summary>
    internal interface IServerActionTypeProvider
    {
        Dictionary<Guid, ActionDescription> ServerActionTypes { get; }
    }

    /// <summary>The server's action types as the client's plug-in host registered them.</summary>
    internal class ServerActionTypeProvider : IServerActionTypeProvider
    {
        public Dictionary<Guid, ActionDescription> ServerActionTypes
        {
            get { return PluginManager.Instance.ServerActionTypes; }
        }
    }
}
