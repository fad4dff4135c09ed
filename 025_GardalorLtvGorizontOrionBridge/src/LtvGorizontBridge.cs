using System;
using System.Threading;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>
    /// The bridge's link to the video server of its settings: the server's configuration (as the bridge's user sees
    /// it), the channels made from it, the server's requests; and, while it runs, a watch of the server's
    /// configuration that raises CmnConfigChangedEvent in the client's system events when it changes.
    /// </summary>
    public class LtvGorizontBridge
    {
        private const int ConfigWatchIntervalMs = 10000;
        private readonly BridgeConfigController _configController = new BridgeConfigController();
        private Timer _configWatch;
        private ServerConfigurationInfo _watchedConfig;

        public static LtvGorizontBridge Instance { get; set; }

        /// <summary>The client's system events, where a change of the server's configuration is raised.</summary>
        public IClientRealTimeSystemEventsChannel SystemEvents { get; set; }

        public BridgeConfigController ConfigController
        {
            get { return _configController; }
        }

        public static string ServerUrl
        {
            get
            {
                int port;
                if (!int.TryParse(Settings.Instance.ServerPort, out port))
                    port = 8080;
                return Settings.Instance.ServerIP.BuildServerUrl(port);
            }
        }

        public static AuthInfo AuthInfo
        {
            get { return AuthInfo.CreateFromStrings(Settings.Instance.UserName, Settings.Instance.UserPasswordHash); }
        }

        /// <summary>Loads the server's configuration (Loader.ClientCmnConfig); false when the server does not give it.</summary>
        public bool GetConfigFromServer()
        {
            try
            {
                Loader.ClientCmnConfig = _configController.GetCommonConfig();
                StartConfigWatch();
                return Loader.ClientCmnConfig != null;
            }
            catch (Exception e)
            {
                Trace.Exception(e, "The configuration of " + ServerUrl + " could not be had");
                return false;
            }
        }

        /// <summary>The real-time channel of the configuration's channel, or null when the configuration has none.</summary>
        public RealTimeCameraChannel CreateRealTimeCameraChannel(Guid channelId, bool autoStart)
        {
            var config = Loader.ClientCmnConfig;
            var chDef = config == null ? null : config.ChannelsConfig.GetChannel(channelId);
            if (chDef == null)
                return null;
            var channel = new RealTimeCameraChannel(autoStart, true)
            {
                ChannelId = channelId,
                Name = chDef.Name,
                ChDef = chDef,
                EventReceiver = new ChannelEventReceiver(channelId)
            };
            channel.EventReceiver.Start();
            return channel;
        }

        /// <summary>Asks the server to show the channel in the video client's alarm monitor.</summary>
        public void ShowInAlarmMonitorRequest(Guid channelId)
        {
            try
            {
                using (var client = new ServerRequestClient(new ShowInAlarmMonitorRequest(ServerUrl, AuthInfo, channelId, "Orion")))
                    client.Exec();
            }
            catch (Exception e)
            {
                Trace.Exception(e, "The alarm monitor request of " + channelId + " failed");
            }
        }

        /// <summary>Starts or stops the channel's manual recording; false when the channel does not take the command.</summary>
        public bool SwitchManualRecCommand(Guid channelId, bool enable)
        {
            return ExecCommand(channelId, enable ? (RawChannelCommand)new RawEnableRecordingCommand() : new RawDisableRecordingCommand());
        }

        /// <summary>Turns the channel's camera to the preset.</summary>
        public void SetPresetCommand(Guid channelId, int presetIndex)
        {
            ExecCommand(channelId, new RawGoToPresetPtzCommand(presetIndex));
        }

        private static bool ExecCommand(Guid channelId, RawChannelCommand command)
        {
            RealTimeCameraChannel channel;
            lock (SyncThread.Instance.ChannelsList)
                SyncThread.Instance.ChannelsList.TryGetValue(channelId, out channel);
            if (channel == null)
                return false;
            try
            {
                channel.ExecCommand(command, true);
                return true;
            }
            catch (Exception e)
            {
                Trace.Exception(e, "The channel " + channelId + " did not take " + command.GetType().Name);
                return false;
            }
        }

        private void StartConfigWatch()
        {
            if (_configWatch == null)
                _configWatch = new Timer(s => WatchConfig(), null, ConfigWatchIntervalMs, ConfigWatchIntervalMs);
        }

        private void WatchConfig()
        {
            try
            {
                ServerConfigurationInfo info;
                using (var client = new ServerRequestClient(new ServerConfigurationInfoRequest(ServerUrl)))
                    info = client.Exec() as ServerConfigurationInfo;
                var watched = _watchedConfig;
                _watchedConfig = info;
                if (info != null && watched != null && (info.Id != watched.Id || info.RevId != watched.RevId) && SystemEvents != null)
                    SystemEvents.ReceiveEvent(CoreEvent.CreateSystemEvent(new CmnConfigChangedEvent(info.Id, info.RevId),
                        EventInitiatorFactory.GetInitiator(SystemInitiatorTypes.Server)));
            }
            catch (Exception e)
            {
                Trace.Exception(e, "The configuration of " + ServerUrl + " could not be watched");
            }
        }
    }

    /// <summary>The bridge's configuration: the server's, read anew when asked; a change of it is critical (the bridge starts again).</summary>
    public class BridgeConfigController : ICommonConfigController, ICommonConfigReader
    {
        public event Action ConfigOnServerChangedCritical;

        public CommonConfig GetCommonConfig()
        {
            return new ConfigProvider(LtvGorizontBridge.ServerUrl, LtvGorizontBridge.AuthInfo).GetSingleUserConfig();
        }

        public void OnConfigChangedCritical()
        {
            var handler = ConfigOnServerChangedCritical;
            if (handler != null)
                handler();
        }
    }
}
