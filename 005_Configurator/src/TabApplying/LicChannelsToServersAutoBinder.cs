/*
 * Distributes channels that have no server binding evenly across servers that are not replication
 * servers, after checking that the servers' free camera licenses cover them. The automatic binding
 * and the check both build the same two lists: non-replication servers, and channels whose
 * binding's ServerId is Guid.Empty. The even split goes to a ChannelBalancer. If it returns
 * errors, they are raised through ErrorDetected and nothing is bound; otherwise each channel is
 * bound through the shared CommonConfig. A separate async path hands binding to reserved servers
 * to CamerasToReservedServerDistributor and copies back its ChannelsBindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.Common;

namespace Configurator.TabApplying
{
    class LicChannelsToServersAutoBinder : ILicChannelsToServersAutoBinder
    {
        private readonly CommonConfig _commonConfig;

        public LicChannelsToServersAutoBinder(CommonConfig commonConfig)
        {
            _commonConfig = commonConfig;
        }

        public event Action<string> ErrorDetected;

        public void BindChannelsToServersAutomatic()
        {
            var serversToBindWhich = GetServersWithoutReplication();
            var channelsToBind = GetUnbindedChannels();
            AutoBindChannelsByUniformLicenseDistribution(serversToBindWhich, channelsToBind);
        }

        public async Task BindChannelsToReservingServersAutomaticallyAsync()
        {
            var distributor = new CamerasToReservedServerDistributor();
            var resultConfig = await distributor.DistributeAsync(_commonConfig);
            // Only ChannelsBindings is taken from the distributor's result; no other part of the
            // returned config is copied into _commonConfig.
            _commonConfig.ChannelsBindings = resultConfig.ChannelsBindings;
        }

        public void CheckUnbindedChannels()
        {
            var serversToBindWhich = GetServersWithoutReplication();
            var channelsToBind = GetUnbindedChannels();

            // When the free licenses are enough, no event is raised; otherwise one localized
            // message reports that the channel limit is exceeded.
            if (CheckChannelsLicenseCount(serversToBindWhich, channelsToBind.Count))
                return;

            var errorMsg = Localization.Strings.Configurator.ServersConfigEditor.ChannelsLimitsExceeded;
            ErrorDetected?.Invoke(errorMsg);
        }

        /// <summary>
        /// A channel counts as unbound when its binding's ServerId is Guid.Empty, and the channel
        /// object is looked up by the binding key; the result keeps the enumeration order of
        /// ChannelsBindings.
        /// </summary>
        private List<SecChannel> GetUnbindedChannels()
        {
            var unbindedChannels = new List<SecChannel>();
            foreach (var binding in _commonConfig.ChannelsBindings)
            {
                var serverId = binding.Value.ServerId;
                var channel = _commonConfig.ChannelsConfig.GetChannel(binding.Key);
                var unbinded = serverId == Guid.Empty;
                if (unbinded)
                {
                    unbindedChannels.Add(channel);
                }
            }

            return unbindedChannels;
        }

        private List<SecServer> GetServersWithoutReplication()
        {
            return _commonConfig.Servers
                .Where(server => !server.IsReplicationServer)
                .ToList();
        }

        private void AutoBindChannelsByUniformLicenseDistribution(List<SecServer> serversToBindWhich, List<SecChannel> channelsToBind)
        {
            // If there are too few licenses, this method ends silently; CheckUnbindedChannels is
            // what reports that case.
            if (!CheckChannelsLicenseCount(serversToBindWhich, channelsToBind.Count))
                return;

            // Guards the division below: with no servers the license sum is 0, so this point is
            // reached only when there are also no channels to bind.
            if (serversToBindWhich.Count == 0)
                return;

            // Example: 7 channels over 3 servers gives 2 each with remainder 1, so the first
            // server gets 3 channels and the other two get 2; channels are handed out in list
            // order.
            int channelsForOneServerCount = channelsToBind.Count / serversToBindWhich.Count;
            int remainder = channelsToBind.Count - (channelsForOneServerCount * serversToBindWhich.Count);

            var channelsForServers = new Dictionary<SecServer, List<SecChannel>>();
            int index = 0;

            foreach (var server in serversToBindWhich)
            {
                var channelsForServer = new List<SecChannel>();

                for (int i = 0; i < channelsForOneServerCount; i++)
                {
                    channelsForServer.Add(channelsToBind[index++]);
                }

                if (remainder > 0)
                {
                    channelsForServer.Add(channelsToBind[index++]);
                    remainder--;
                }

                channelsForServers.Add(server, channelsForServer);
            }

            // The balancer receives the proposed split, and bindings are written only if it
            // reports no errors.
            var balancer = new ChannelBalancer(channelsForServers, _commonConfig);
            var errors = balancer.Balance();

            if (errors.Count > 0)
            {
                foreach (var error in errors)
                {
                    ErrorDetected?.Invoke(error);
                }

                return;
            }

            foreach (var server in channelsForServers.Keys)
            {
                foreach (var channel in channelsForServers[server])
                {
                    _commonConfig.BindChannelToServer(channel.Id, server.Id);
                }
            }
        }

        /// <summary>
        /// Sums, over the given servers, each server's MaxCameras license limit minus the cameras
        /// already used according to LicenseCheckHelper; a server over its limit adds a negative
        /// amount. Example: free counts of 3 and 2 against 5 new channels pass, and against 6 they
        /// fail.
        /// </summary>
        private bool CheckChannelsLicenseCount(List<SecServer> servers, int newChannelsCount)
        {
            int licenseCount = 0;
            foreach (var server in servers)
            {
                var usedLic = LicenseCheckHelper.GetUsedLicParams(_commonConfig, server.Id);
                int usedCount = usedLic.MaxCameras;
                int licCountOfServer = server.LicParams.MaxCameras;
                int freeLicCount = licCountOfServer - usedCount;

                licenseCount += freeLicCount;
            }

            return licenseCount >= newChannelsCount;
        }
    }
}
