using System;
using System.Collections.Generic;

namespace Gardalor.Plans
{
    /// <summary>
    /// A source of pictures that the plans show in the cameras' fields of view (a plug-in registers its type with
    /// IPluginHost.RegisterCameraFieldOfViewPictureProvider; the plans viewer creates it with the client tool set).
    /// </summary>
    public interface ICameraFieldOfViewPictureProvider
    {
        Guid ProviderId { get; }

        /// <summary>The name under which the plans offer the provider's pictures.</summary>
        string Name { get; }

        bool IsAvailable { get; }

        /// <summary>The editor of the parameters that the next request takes.</summary>
        ICameraFieldOfViewPictureSettingsEditor CreateSettingsEditor();

        /// <summary>Makes the pictures of the channels it serves; each one is handed to the callback with the request's id.</summary>
        void GetPicturesAsync(IGetCameraFieldOfViewPictureParameters getPictureParameters, Action<GotPictureResult> gotBitmapCallback,
            Guid requestId, IEnumerable<IChannelDescription> channelDescriptions);

        /// <summary>Whether the provider has pictures for the channel.</summary>
        bool IsPresentedOnChannel(IChannelDescription channelDescription);

        void StopGetPictures(Guid requestId);
    }
}
