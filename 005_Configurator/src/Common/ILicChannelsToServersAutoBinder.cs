using System;
using System.Threading.Tasks;

namespace Configurator.Common
{
    /// <summary>Binds the channels that have no server to the servers, within the servers' licences.</summary>
    public interface ILicChannelsToServersAutoBinder
    {
        /// <summary>Raised with the message of each licence limit that the binding would break.</summary>
        event Action<string> ErrorDetected;

        void BindChannelsToServersAutomatic();

        Task BindChannelsToReservingServersAutomaticallyAsync();

        void CheckUnbindedChannels();
    }
}
