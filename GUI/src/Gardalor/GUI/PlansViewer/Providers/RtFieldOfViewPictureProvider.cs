using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Gardalor.Plans;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI.PlansViewer.Providers
{
    /// <summary>
    /// The live video of the cameras as field-of-view pictures: each decoded picture of a channel's main stream
    /// (from the registered DecodedVideoProviders, over the channel that the real-time channels provider gives) goes
    /// to the request's callback until the request is stopped.
    /// </summary>
    public class RtFieldOfViewPictureProvider : ICameraFieldOfViewPictureProvider
    {
        public static readonly Guid PictureProviderId = new Guid("6B0E3C52-1F0A-4C43-9C1E-2A4E8F1D7B90");

        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly Dictionary<Guid, List<IDisposable>> _requests = new Dictionary<Guid, List<IDisposable>>();

        public RtFieldOfViewPictureProvider(IRtChannelsProvider rtChannelsProvider)
        {
            _rtChannelsProvider = rtChannelsProvider;
        }

        public Guid ProviderId
        {
            get { return PictureProviderId; }
        }

        public string Name
        {
            get { return "Real time"; }
        }

        public bool IsAvailable
        {
            get { return _rtChannelsProvider != null; }
        }

        /// <summary>Live video has no parameters to edit.</summary>
        public ICameraFieldOfViewPictureSettingsEditor CreateSettingsEditor()
        {
            return null;
        }

        public void GetPicturesAsync(IGetCameraFieldOfViewPictureParameters getPictureParameters, Action<GotPictureResult> gotBitmapCallback,
            Guid requestId, IEnumerable<IChannelDescription> channelDescriptions)
        {
            var video = DecodedVideoProviders.Current;
            var subscriptions = new List<IDisposable>();
            lock (_requests)
                _requests[requestId] = subscriptions;
            if (video == null || _rtChannelsProvider == null || channelDescriptions == null)
                return;
            foreach (var channelDescription in channelDescriptions)
            {
                var channelId = channelDescription.Id;
                var channel = _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
                if (channel == null)
                    continue;
                var subscription = video.SubscribeVideo(channel, false, picture => gotBitmapCallback(new GotPictureResult
                {
                    ChannelId = channelId,
                    ProviderId = PictureProviderId,
                    RequestId = requestId,
                    ResultBitmap = ToBitmap(picture)
                }));
                lock (_requests)
                {
                    if (_requests.ContainsKey(requestId))
                    {
                        subscriptions.Add(subscription);
                        continue;
                    }
                }
                // Stopped while it started.
                subscription.Dispose();
            }
        }

        public bool IsPresentedOnChannel(IChannelDescription channelDescription)
        {
            return channelDescription != null;
        }

        public void StopGetPictures(Guid requestId)
        {
            List<IDisposable> subscriptions;
            lock (_requests)
            {
                if (!_requests.TryGetValue(requestId, out subscriptions))
                    return;
                _requests.Remove(requestId);
            }
            foreach (var subscription in subscriptions)
                subscription.Dispose();
        }

        /// <summary>A decoded picture (24 or 32 bits a pixel) as a bitmap of its own.</summary>
        public static Bitmap ToBitmap(ImageData picture)
        {
            var format = picture.BitsPerPixel == 32 ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;
            var bitmap = new Bitmap(picture.Width, picture.Height, format);
            var data = bitmap.LockBits(new Rectangle(0, 0, picture.Width, picture.Height), ImageLockMode.WriteOnly, format);
            try
            {
                var rowLength = Math.Min(Math.Abs(data.Stride), picture.Stride);
                for (var row = 0; row < picture.Height; row++)
                    Marshal.Copy(picture.Data, row * picture.Stride, data.Scan0 + row * data.Stride, rowLength);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
