using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor.Config;
using Gardalor.GUI.Authentication;
using Gardalor.RealTimeFrameProviding;
using GUISDK;

namespace Gardalor.GUI.DecodedVideo
{
    /// <summary>Makes the decoded-video providers of a client program; disposing it ends them.</summary>
    public interface IDecodedVideoProviderCreator : IDisposable
    {
        /// <summary>The provider over the program's real-time channels (over the channels' servers when it has none).</summary>
        DecodedVideoProvider Create();

        /// <summary>The provider over the channels as their servers relay them, under the login the client signed in with.</summary>
        DecodedVideoProvider CreateChannelServerProvider();
    }

    /// <summary>
    /// The client's video runtime: it makes the decoded-video providers, and at its start hands the live video of
    /// the program's channels to the plug-ins' viewers (PluginRtVideoViewer.LiveFrames).
    /// </summary>
    public class DecodedVideoProviderCreator : IDecodedVideoProviderCreator, IService
    {
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly IDecoderService _decoderService = new DecoderService();
        private readonly List<DecodedVideoProvider> _providers = new List<DecodedVideoProvider>();
        private IRtChannelsProvider _channelServers;

        public DecodedVideoProviderCreator(IFrameDecodingService frameDecodingService, ICommonConfigReader commonConfigReader)
            : this(frameDecodingService, commonConfigReader, null)
        {
        }

        /// <param name="rtChannelsProvider">The program's own real-time channels (the configurator's camera previews), or null.</param>
        public DecodedVideoProviderCreator(IFrameDecodingService frameDecodingService, ICommonConfigReader commonConfigReader,
            IRtChannelsProvider rtChannelsProvider)
        {
            if (frameDecodingService == null)
                throw new ArgumentNullException("frameDecodingService");
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            _frameDecodingService = frameDecodingService;
            _commonConfigReader = commonConfigReader;
            _rtChannelsProvider = rtChannelsProvider;
            var live = Create();
            PluginRtVideoViewer.LiveFrames = (channelId, onFrame) =>
                live.SubscribeVideo(channelId, false, picture => onFrame(ToBitmapSource(picture)));
        }

        public DecodedVideoProvider Create()
        {
            return Add(new DecodedVideoProvider(_rtChannelsProvider ?? GetChannelServers(), _frameDecodingService, _decoderService));
        }

        /// <summary>The provider of Create (the name under which the archive player asks for it).</summary>
        public DecodedVideoProvider GetDecodedVideoProvider()
        {
            return Create();
        }

        public DecodedVideoProvider CreateChannelServerProvider()
        {
            return Add(new DecodedVideoProvider(GetChannelServers(), _frameDecodingService, _decoderService));
        }

        /// <summary>A frozen WPF picture of a decoded one, to show from any thread.</summary>
        public static BitmapSource ToBitmapSource(ImageData picture)
        {
            var bitmap = BitmapSource.Create(picture.Width, picture.Height, 96, 96,
                picture.BitsPerPixel == 32 ? PixelFormats.Bgr32 : PixelFormats.Bgr24, null, picture.Data, picture.Stride);
            bitmap.Freeze();
            return bitmap;
        }

        private IRtChannelsProvider GetChannelServers()
        {
            lock (_providers)
                return _channelServers ?? (_channelServers = new ChannelServerRtChannelsProvider(_commonConfigReader, CachedQuickLoginUserInfoRepository.GetAuthInfo));
        }

        private DecodedVideoProvider Add(DecodedVideoProvider provider)
        {
            lock (_providers)
                _providers.Add(provider);
            return provider;
        }

        public void Dispose()
        {
            PluginRtVideoViewer.LiveFrames = null;
            List<DecodedVideoProvider> providers;
            lock (_providers)
            {
                providers = new List<DecodedVideoProvider>(_providers);
                _providers.Clear();
            }
            foreach (var provider in providers)
                provider.Dispose();
        }
    }
}
