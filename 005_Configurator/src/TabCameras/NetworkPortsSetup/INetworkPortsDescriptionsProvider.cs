/*
 * Lists port descriptions for a channel, optionally with an HTTP entry.
 * RaisePortsDescriptionsChanged lets outside code fire PortsDescriptionsChanged.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.TabCameras.NetworkPortsSetup.Model;

namespace Configurator.TabCameras.NetworkPortsSetup
{
    internal interface INetworkPortsDescriptionsProvider
    {
        IEnumerable<NetworkPortDescription> GetPortsDescriptions(SecChannel chDef, bool addHttpPortDescription);
        event Action PortsDescriptionsChanged;
        void RaisePortsDescriptionsChanged();
    }
}
