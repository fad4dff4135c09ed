using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using Gardalor.Config;

namespace Configurator.TabApplying
{
    /// <summary>
    /// Gives every channel that runs on a server a reserve server: another server (not a replication one) with room in
    /// its reserve licence (MaxReservedChannels), the one with the fewest reserved channels first. Works on a copy of
    /// the configuration and returns it; a channel for which no server has room keeps no reserve server.
    /// </summary>
    internal class CamerasToReservedServerDistributor
    {
        public Task<CommonConfig> DistributeAsync(CommonConfig commonConfig)
        {
            return Task.Run(() => Distribute(Copy(commonConfig)));
        }

        private static CommonConfig Distribute(CommonConfig config)
        {
            var servers = config.Servers.Where(s => !s.IsReplicationServer).ToList();
            var reserved = servers.ToDictionary(s => s.Id, s => 0);
            foreach (var binding in config.ChannelsBindings.Values)
                binding.ReservedServerId = Guid.Empty;

            foreach (var binding in config.ChannelsBindings.Values.Where(b => b.ServerId != Guid.Empty))
            {
                var server = servers
                    .Where(s => s.Id != binding.ServerId && reserved[s.Id] < s.LicParams.MaxReservedChannels)
                    .OrderBy(s => reserved[s.Id])
                    .FirstOrDefault();
                if (server == null)
                    continue;
                binding.ReservedServerId = server.Id;
                reserved[server.Id]++;
            }
            return config;
        }

        private static CommonConfig Copy(CommonConfig config)
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, config);
                stream.Position = 0;
                return (CommonConfig)formatter.Deserialize(stream);
            }
        }
    }
}
