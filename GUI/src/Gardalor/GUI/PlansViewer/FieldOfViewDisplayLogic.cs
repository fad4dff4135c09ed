using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Gardalor.Config;
using Gardalor.GUI.PlansViewer.Providers;
using Gardalor.Plans;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI.PlansViewer
{
    /// <summary>
    /// Runs the field-of-view picture providers of a view of plans: the live video (RtFieldOfViewPictureProvider) and
    /// those that the plug-ins registered with the client's plug-in host (created with the client's tool set). The
    /// pictures of a running request go, on the view's thread, to the images controller, each within the field of
    /// view of its channel's camera on the request's plan. Pictures of a request that was stopped are dropped.
    /// </summary>
    public class FieldOfViewDisplayLogic
    {
        private readonly IList<Plan> _plans;
        private readonly Dispatcher _dispatcher;
        private readonly List<ICameraFieldOfViewPictureProvider> _providers = new List<ICameraFieldOfViewPictureProvider>();
        // The running requests: request id -> (provider, plan).
        private readonly Dictionary<Guid, Tuple<ICameraFieldOfViewPictureProvider, Guid>> _requests =
            new Dictionary<Guid, Tuple<ICameraFieldOfViewPictureProvider, Guid>>();

        public FieldOfViewDisplayLogic(IPluginClientToolSet pluginClientToolSet, IRtChannelsProvider rtChannelsProvider, IList<Plan> plans)
            : this(pluginClientToolSet, rtChannelsProvider, plans, PluginManager.Instance.CameraFieldOfViewPictureProviders)
        {
        }

        /// <param name="pluginProviderTypes">The plug-ins' provider types; each is made with the tool set (or without arguments).</param>
        public FieldOfViewDisplayLogic(IPluginClientToolSet pluginClientToolSet, IRtChannelsProvider rtChannelsProvider, IList<Plan> plans,
            IEnumerable<Type> pluginProviderTypes)
        {
            _plans = plans ?? new List<Plan>();
            _dispatcher = Dispatcher.CurrentDispatcher;
            _providers.Add(new RtFieldOfViewPictureProvider(rtChannelsProvider));
            foreach (var type in pluginProviderTypes ?? Enumerable.Empty<Type>())
            {
                try
                {
                    var provider = type.GetConstructor(new[] { typeof(IPluginClientToolSet) }) != null
                        ? Activator.CreateInstance(type, pluginClientToolSet)
                        : Activator.CreateInstance(type, true);
                    _providers.Add((ICameraFieldOfViewPictureProvider)provider);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "The field-of-view picture provider " + type.FullName + " could not be created");
                }
            }
        }

        /// <summary>Where the pictures go; set before a provider starts.</summary>
        public IPlanImagesController ImagesController { get; set; }

        /// <summary>The providers that are loaded, the live video first.</summary>
        public IEnumerable<ICameraFieldOfViewPictureProvider> Providers
        {
            get { return _providers.ToArray(); }
        }

        /// <summary>Starts the live video of the channel in its camera's field of view on the plan.</summary>
        public void StartRealTime(Guid planId, IChannelDescription channel)
        {
            var provider = _providers.First(p => p.ProviderId == RtFieldOfViewPictureProvider.PictureProviderId);
            if (channel == null || !provider.IsAvailable)
                return;
            var requestId = Guid.NewGuid();
            lock (_requests)
                _requests[requestId] = Tuple.Create(provider, planId);
            provider.GetPicturesAsync(null, OnGotPicture, requestId, new[] { channel });
        }

        /// <summary>Stops every running request and takes their pictures off the plan.</summary>
        public void StopAllProviders()
        {
            List<KeyValuePair<Guid, Tuple<ICameraFieldOfViewPictureProvider, Guid>>> requests;
            lock (_requests)
            {
                requests = _requests.ToList();
                _requests.Clear();
            }
            foreach (var request in requests)
            {
                try
                {
                    request.Value.Item1.StopGetPictures(request.Key);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Stopping the field-of-view pictures of " + request.Value.Item1.ProviderId);
                }
            }
            var controller = ImagesController;
            if (controller == null)
                return;
            foreach (var providerId in requests.Select(r => r.Value.Item1.ProviderId).Distinct())
                controller.ClearPictures(providerId);
        }

        /// <summary>Stops the providers and lets the plug-ins' ones go (the view of the plans is closed).</summary>
        public void UnloadPlugins()
        {
            StopAllProviders();
            foreach (var provider in _providers.OfType<IDisposable>())
                provider.Dispose();
            _providers.RemoveAll(p => p.ProviderId != RtFieldOfViewPictureProvider.PictureProviderId);
        }

        private void OnGotPicture(GotPictureResult result)
        {
            if (result == null || result.ResultBitmap == null)
                return;
            Guid planId;
            lock (_requests)
            {
                Tuple<ICameraFieldOfViewPictureProvider, Guid> request;
                if (!_requests.TryGetValue(result.RequestId, out request))
                    return;
                planId = request.Item2;
            }
            var picture = ToBitmapSource(result.ResultBitmap);
            _dispatcher.BeginInvoke(new Action(() => Show(result, planId, picture)));
        }

        private void Show(GotPictureResult result, Guid planId, BitmapSource picture)
        {
            lock (_requests)
            {
                if (!_requests.ContainsKey(result.RequestId))
                    return;
            }
            var camera = _plans.Where(p => p.Id == planId).Select(p => p.GetCameraById(result.ChannelId)).FirstOrDefault(c => c != null);
            var controller = ImagesController;
            if (camera == null || camera.CameraFieldOfView == null || controller == null)
                return;
            controller.ShowPicture(result.ChannelId, result.ProviderId, picture, camera.CameraFieldOfView);
        }

        /// <summary>A frozen WPF picture of a provider's bitmap (read as 32-bit BGRA).</summary>
        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                var source = BitmapSource.Create(bitmap.Width, bitmap.Height, 96, 96, PixelFormats.Bgra32, null, data.Scan0,
                    data.Stride * bitmap.Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
