using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.RtInfoProviding
{
    /// <summary>
    /// The info channel of a program that works beside a main server (the gateway): the server and the channels
    /// of the configuration. Establishing it checks that the server answers on its port (a SocketException when it
    /// does not).
    /// </summary>
    public static class InfoChannelsHolder
    {
        private static readonly object Sync = new object();
        private static string _serverIp;
        private static int _serverPort;
        private static HashSet<Guid> _channels = new HashSet<Guid>();

        public static string ServerIp
        {
            get { lock (Sync) return _serverIp; }
        }

        public static int ServerPort
        {
            get { lock (Sync) return _serverPort; }
        }

        /// <summary>The server (address and port) and the channels of the configuration.</summary>
        public static void Initialize(string serverIp, int serverPort, CommonConfig config)
        {
            lock (Sync)
            {
                _serverIp = serverIp;
                _serverPort = serverPort;
                _channels = new HashSet<Guid>(config.ChannelsConfig.SecChannels.Select(c => c.Id));
            }
        }

        /// <summary>Connects to the server with the super user's credentials; throws SocketException when the server is not there.</summary>
        public static void EstablishInfoChannels(CommonConfig config, AuthInfo authInfo)
        {
            string ip;
            int port;
            lock (Sync)
            {
                ip = _serverIp;
                port = _serverPort;
            }
            using (var client = new TcpClient())
                client.Connect(ip, port);
            Logger.LogInfo(string.Format("Info channel to {0}:{1} for {2} channels as {3}", ip, port, config.ChannelsConfig.SecChannels.Count, authInfo.UserName));
        }
    }
}

namespace Gardalor
{
    using Gardalor.ClientServer;

    /// <summary>The memory that the program uses, against which the gateway refuses new video requests.</summary>
    public class ResourceUsageHolder
    {
        public static readonly ResourceUsageHolder Instance = new ResourceUsageHolder();

        public ResourceGroupUsage GetGroupUsage(ProcessInfo processInfo)
        {
            return new ResourceGroupUsage((int)(processInfo.PerformanceCounters.ProcessWorkingSet / (1024 * 1024)));
        }
    }

    public class ResourceGroupUsage
    {
        public ResourceGroupUsage(int melneDorRam)
        {
            MelneDorRam = melneDorRam;
        }

        /// <summary>Megabytes of physical memory that the program's process uses.</summary>
        public int MelneDorRam { get; private set; }
    }
}
