using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Gardalor.Config;
using Gardalor.GUI.PlansViewer;

namespace Configurator.TabPlans
{
    /// <summary>
    /// The plans editor's images controller: a provider's picture of a channel goes to the field-of-view images of
    /// that channel and provider in the editor's container of fields of view.
    /// </summary>
    internal class ConfiguratorPlanImagesControlsProvider : IPlanImagesController
    {
        private readonly Panel _container;

        public ConfiguratorPlanImagesControlsProvider(Panel container)
        {
            _container = container;
        }

        public void ShowPicture(Guid channelId, Guid providerId, BitmapSource picture, CameraFieldOfView fieldOfView)
        {
            foreach (var image in _container.Children.OfType<FieldOfViewImage>().Where(i => i.ChannelId == channelId && i.ProviderId == providerId))
                image.ShowPicture(picture, fieldOfView);
        }

        public void ClearPictures(Guid providerId)
        {
            foreach (var image in _container.Children.OfType<FieldOfViewImage>().Where(i => i.ProviderId == providerId))
                image.ClearPicture();
        }
    }
}
