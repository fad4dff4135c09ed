/*
 * Builds the list of port descriptions for a camera by pairing each externally supplied descriptor
 * with any saved port info stored under the same key.
 */
using System.Collections.Generic;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras.NetworkPortsSetup.Model;

namespace Configurator.TabCameras.NetworkPortsSetup
{
    /// <summary>
    /// Формирует коллекцию описаний портов сетевых настроек видеокамеры в зависимости от определенных внешними источниками параметров
    /// </summary>
    internal class PortContainersCollectionFactory
    {
        public static List<NetworkPortDescription> Create(Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts, 
            List<ExternalNetworkPortDescriptor> externalNetworkPortDescriptors)
        {
            // A null descriptor list yields an empty list, and the saved-info dictionary is then
            // not consulted.
            if (externalNetworkPortDescriptors == null)
                return new List<NetworkPortDescription>();

            # region Единая коллекция портов (по умолчанию и от внешних источников)

            var networkPortCollection = new List<NetworkPortDescription>();

            #endregion

            // One description is made per descriptor, in descriptor order; saved entries whose key
            // has no descriptor are dropped.
            foreach (var networkPortDescriptor in externalNetworkPortDescriptors)
            {
                // определены ли параметры для текущего внешнего порта
                var isExternallyDefined = externalNetworkPorts.ContainsKey(networkPortDescriptor.PortKey);
                // With saved info, the stored value and flag are restored; otherwise the port
                // starts with value 0 and is not marked as externally defined.
                var networkPortDescription = isExternallyDefined ?
                    new NetworkPortDescription(networkPortDescriptor, externalNetworkPorts[networkPortDescriptor.PortKey]) :
                    new NetworkPortDescription(networkPortDescriptor);

                networkPortCollection.Add(networkPortDescription);
            }

            return networkPortCollection;
        }
    }
}
