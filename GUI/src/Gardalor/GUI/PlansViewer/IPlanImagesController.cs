using System;
using System.Windows.Media.Imaging;
using Gardalor.Config;

namespace Gardalor.GUI.PlansViewer
{
    /// <summary>
    /// Where the plans viewer puts the pictures that the field-of-view providers make: the program's view of a plan
    /// shows each in the field of view of its channel's camera. Called on the view's thread.
    /// </summary>
    public interface IPlanImagesController
    {
        /// <summary>Shows the provider's picture of the channel inside the camera's field of view on the plan.</summary>
        void ShowPicture(Guid channelId, Guid providerId, BitmapSource picture, CameraFieldOfView fieldOfView);

        /// <summary>Takes the provider's pictures off the plan (its requests were stopped).</summary>
        void ClearPictures(Guid providerId);
    }
}
