/*
 * Gives an analysis plugin's settings UI the server URL and credentials, the channel settings and
 * the common config, and relays decoded frames to it. After SetAsyncDistributor registers a CPU
 * callback, each successfully decoded blocked frame becomes a call to the handler set by
 * SetFramesHandler. That call runs on the application's UI dispatcher.
 */
using System;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using Gardalor.DecodingSystem;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.TabCameras.TabAnalyze
{
    internal class SettingsHost : ISettingsHost
    {
        public readonly Guid Id = Guid.NewGuid();
        OnFrameReceivedHandler _handler;
        private readonly Gardalor.Config.CommonConfig _config;
        private readonly string _serverUrl;
        private readonly Guid _pluginId;
        private readonly AuthInfo _authInfo;
        private readonly IChannelSettings _channelInfo;

        public string ServerUrl => _serverUrl;
        public string UserName => _authInfo.UserName;

        public string PassHash => _authInfo.Password;

        public object CommonConfig => _config;

        public SettingsHost(string serverUrl, AuthInfo authInfo, Guid pluginId, IChannelSettings chlInfo, Gardalor.Config.CommonConfig config)
        {
            _config = config;
            _serverUrl = serverUrl;
            _authInfo = authInfo;
            _pluginId = pluginId;
            _channelInfo = chlInfo;
        }

        public void SetAsyncDistributor(IAsyncDistributor asyncDistributor)
        {
            asyncDistributor.AddCpuCallback(AsyncDistrOnDecoded);
        }

        private void AsyncDistrOnDecoded(DecodedFrameStatus decodedFrameStatus, IRawFrame frame)
        {
            try
            {
                if (decodedFrameStatus != DecodedFrameStatus.Success)
                    return;
                var blockedFrame = frame as IRawBlockedFrame;

                if (blockedFrame == null)
                    return;

                // Frames that arrive before a handler is set are dropped. The handler's third
                // argument is always 0.
                if (_handler == null)
                    return;

                Action act = () => _handler.Invoke(blockedFrame.ChannelId, blockedFrame.FrameType, 0, blockedFrame.TimeStampMs,
                    blockedFrame.FrameId.SequenceNumber, blockedFrame.FrameDataType.GetFrameDataType());

                // Dispatcher.Invoke holds the decoding callback until the UI thread has run the
                // handler.
                System.Windows.Application.Current.Dispatcher.Invoke(act,
                    SDKCommon.DefaultPluginDispatcherPriority);
            }
            catch (Exception e)
            {
                // Errors are reported and swallowed, so the distributor's thread does not get the
                // exception.
                ReportCrash.AnalyzeAndSend(e, string.Empty);
            }
        }

        public void SetFramesHandler(OnFrameReceivedHandler handler)
        {
            _handler = handler;
        }

        public object GetAdditionalInfoFromServer()
        {
            // The request carries this host's server URL, credentials and plugin id.
            return ClientProxy.SendServerRequest(
                new AdditionalPluginInfoRequest(_serverUrl, _authInfo, _pluginId));
        }


        public IChannelSettings GetChannelSettingsInfo()
        {
            return _channelInfo;
        }
    }
}
