/*
 * Acts as an ISettingsHost for the plugin given by pluginId. It keeps the server URL, credentials
 * and channel info, forwards decoded video frames to a registered handler, and requests additional
 * plugin data from the server. SetAsyncDistributor subscribes to decoded frames, and each decoded
 * BlockedVideoFrame is passed to the handler on the application dispatcher. Frames that arrive
 * while no handler is set are dropped, so SetFramesHandler may be called before or after
 * subscribing.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using Gardalor.DecodingSystem;

namespace Configurator
{
    public class SettingsHost : ISettingsHost
    {
        private OnFrameReceivedHandler _handler;
        private readonly string _serverUrl;
        private readonly Guid _pluginId;
        private AuthInfo _authInfo;

        private IChannelSettings _channelInfo;
        public readonly Guid Id = Guid.NewGuid();

        public SettingsHost(string serverUrl, AuthInfo authInfo, Guid pluginId, IChannelSettings chlInfo)
        {
            _serverUrl = serverUrl;
            _authInfo = authInfo;
            _pluginId = pluginId;
            _channelInfo = chlInfo;
        }

        public void SetAsyncDistributor(AsyncFrameDistributor asyncDistributor)
        {
            asyncDistributor.OnDecoded(AsyncDistrOnDecoded);
        }

        private void AsyncDistrOnDecoded(DecodedFrameStatus decodedFrameStatus, Frame frame)
        {
            try
            {
                if (decodedFrameStatus != DecodedFrameStatus.Decoded)
                    return;
                var blockedFrame = frame as BlockedVideoFrame;
                if (blockedFrame != null && _handler != null)
                {
                    var blockFrame = blockedFrame;
                    System.Action act = () =>
                    {
                        _handler(blockFrame.FrameType, blockedFrame.Timestamp, 0, blockFrame.Buffer, blockedFrame.BufferSize2, (Orientation)blockedFrame.Orientation);
                    };
                    // Invoke is synchronous, so the decoding callback waits until the handler has
                    // run on the dispatcher thread.
                    Application.Current.Dispatcher.Invoke(act, SDKCommon.DefaultPluginDispatcherPriority);
                }
            }
            catch(Exception e)
            {
                // Exceptions from the cast, the dispatch or the handler go to TakeMe and are not
                // passed back into the distributor.
                e.TakeMe();
            }

        }

        public void SetFramesHandler(OnFrameReceivedHandler handler)
        {
            _handler = handler;
        }

        public object GetAdditionalInfoFromServer()
        {
            return AdditionalPluginInfoRequest.GetAdditionalPluginInfo(new AdditionalPluginInfoRequest(_serverUrl, _authInfo, _pluginId));
        }

        public IChannelSettings GetChannelSettingsInfo() { return _channelInfo; }
    }
}
