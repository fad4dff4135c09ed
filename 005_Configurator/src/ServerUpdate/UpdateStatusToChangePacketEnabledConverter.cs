/*
 * Enables changing the packet only while no server is in the Updating state. An empty server list
 * also gives true, and a null status throws.
 */
using System.Linq;
using Gardalor.ServerUpdate;
using GUISDK;

namespace Configurator.ServerUpdate
{
    internal class UpdateStatusToChangePacketEnabledConverter : ValueConverter<OverallUpdateStatus, bool>
    {
        protected override bool Convert(OverallUpdateStatus value)
        {
            return value.ServersUpdateInfo.All(info => info.ServerUpdateState != ServerUpdateStates.Updating);
        }
    }
}
