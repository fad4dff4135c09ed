/*
 * Wraps an auto-collector, built on a ServerInfoDynamicReceiver for the given servers, that
 * gathers ServerInfo every 15000 ms (15 seconds). CollectData starts an extra collection at once
 * without waiting for it, and Dispose releases the collector.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Configurator.Common;
using Localization.Strings;
using JetBrains.Annotations;

namespace Configurator.TabServers.OneServerInfo
{
    internal class ServersConfigsDataCollectors : IDisposable
    {
        private const int DataCollectIntervalMs = 15000;

        public IDynamicDataCollector<ServerInfo> ServersInfoDataCollector { get; }

        public ServersConfigsDataCollectors([NotNull] IEnumerable<SecServer> allServers)
        {
            // A null list is rejected before any receiver or collector is created.
            if (allServers == null) throw new ArgumentNullException(nameof(allServers));

            var serverInfoReceiver = new ServerInfoDynamicReceiver(allServers);
            ServersInfoDataCollector = new DynamicDataAutoCollector<ServerInfo>(serverInfoReceiver, DataCollectIntervalMs);
        }

        public void Dispose()
        {
            ServersInfoDataCollector?.Dispose();
        }

        public void CollectData()
        {
	        ServersInfoDataCollector.CollectDataAsync();
        }
    }
}
