using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.RtInfoProviding
{
    /// <summary>
    /// The info channel of a program that works beside a main server (the gateway): the server and the channels
    /// of the configuration. Establishing it checks that the server answers on its port (a SocketException when it
    /// does not), then keeps an InfoChannelRequest open to it on a thread of its own (asked again a few seconds after
    /// it breaks off, until the next one is established): each event and recording state of the server's channels that
    /// comes is raised by ChannelEventReceived, and the last state of each channel is kept. The events of the server's
    /// plug-ins are read with the plug-ins' assemblies of the Plugins folder beside the program (where the server keeps
    /// them, for a program started beside it).
    /// </summary>
    public static class InfoChannelsHolder
    {
        private const int RetryDelayMs = 5000;
        private static readonly object Sync = new object();
        private static readonly Dictionary<Guid, bool> ArchiveRec = new Dictionary<Guid, bool>();
        private static string _serverIp;
        private static int _serverPort;
        private static HashSet<Guid> _channels = new HashSet<Guid>();
        private static ServerAnswersReader _reader;

        /// <summary>Raised on the info channel's thread with each event (null for a state alone) and recording state of a server's channel.</summary>
        public static event Action<Guid, RawEvent, bool> ChannelEventReceived;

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
            var url = ServicesProvider.GetServerConfigUpdateServiceUrl(ip, port);
            var reader = new ServerAnswersReader("Info channel to " + url, () => new InfoChannelRequest(url, authInfo), OnAnswer, RetryDelayMs);
            lock (Sync)
            {
                if (_reader != null)
                    _reader.Stop();
                else
                    AppDomain.CurrentDomain.AssemblyResolve += ResolvePluginAssembly;
                _reader = reader;
            }
            reader.Start();
            Logger.LogInfo(string.Format("Info channel to {0}:{1} for {2} channels as {3}", ip, port, config.ChannelsConfig.SecChannels.Count, authInfo.UserName));
        }

        /// <summary>Whether the channel's archive records, as its server last said (false before it said anything).</summary>
        public static bool IsArchiveRecording(Guid channelId)
        {
            bool recording;
            lock (Sync)
                return ArchiveRec.TryGetValue(channelId, out recording) && recording;
        }

        private static void OnAnswer(object answer)
        {
            var channelEvent = answer as InfoChannelEvent;
            if (channelEvent == null)
                return;
            lock (Sync)
                ArchiveRec[channelEvent.ChannelId] = channelEvent.ArchiveRec;
            RawEvent rawEvent = null;
            try
            {
                rawEvent = channelEvent.GetRawEvent();
            }
            catch (Exception e)
            {
                Logger.LogException(e, "An event of channel " + channelEvent.ChannelId + " that this program cannot read");
            }
            var handler = ChannelEventReceived;
            if (handler != null)
                handler(channelEvent.ChannelId, rawEvent, channelEvent.ArchiveRec);
        }

        /// <summary>An assembly that the program lacks, from the plug-ins beside it (null when none is there).</summary>
        private static Assembly ResolvePluginAssembly(object sender, ResolveEventArgs args)
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, new AssemblyName(args.Name).Name + ".dll", SearchOption.AllDirectories).FirstOrDefault()
                : null;
            return file == null ? null : Assembly.LoadFrom(file);
        }
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Reads the answers of a streamed request on a thread of its own until it is stopped: the request (made anew each
    /// time) is asked again a while after it fails or breaks off, and each answer goes to the handler. One log line for
    /// each new kind of failure, not one every retry.
    /// </summary>
    public class ServerAnswersReader
    {
        private readonly string _name;
        private readonly Func<ServerRequest> _createRequest;
        private readonly Action<object> _onAnswer;
        private readonly int _retryDelayMs;
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
        private ServerRequestClient _client;

        public ServerAnswersReader(string name, Func<ServerRequest> createRequest, Action<object> onAnswer, int retryDelayMs)
        {
            _name = name;
            _createRequest = createRequest;
            _onAnswer = onAnswer;
            _retryDelayMs = retryDelayMs;
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = _name }.Start();
        }

        public void Stop()
        {
            _stopped.Set();
            var client = _client;
            if (client != null)
                client.Dispose();
        }

        private void Run()
        {
            string lastError = null;
            while (!_stopped.WaitOne(0))
            {
                try
                {
                    using (_client = new ServerRequestClient(_createRequest()))
                    {
                        foreach (var answer in _client.ReadAnswers())
                        {
                            if (_stopped.WaitOne(0))
                                return;
                            _onAnswer(answer);
                            lastError = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!_stopped.WaitOne(0) && e.Message != lastError)
                        Logger.LogException(e, _name);
                    lastError = e.Message;
                }
                finally
                {
                    _client = null;
                }
                _stopped.WaitOne(_retryDelayMs);
            }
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
