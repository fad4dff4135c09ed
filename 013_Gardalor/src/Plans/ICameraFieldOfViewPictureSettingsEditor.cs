using System.Windows;

namespace Gardalor.Plans
{
    /// <summary>The editor of a field-of-view picture provider's parameters.</summary>
    public interface ICameraFieldOfViewPictureSettingsEditor
    {
        FrameworkElement SettingsControl { get; }

        /// <summary>The parameters as the editor holds them now.</summary>
        IGetCameraFieldOfViewPictureParameters CurrentSettings { get; }
    }
}
