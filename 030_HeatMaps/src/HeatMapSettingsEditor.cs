/*
 * Wraps the given parameters in a HeatMapsFieldOfViewViewModel. Each SettingsControl read builds a
 * new control over that same view model, and CurrentSettings returns its Settings.
 */
using Gardalor.Plans;

using HeatMaps.GUI;

using System.Windows;

public class HeatMapSettingsEditor : ICameraFieldOfViewPictureSettingsEditor
{
    private readonly HeatMapsFieldOfViewViewModel _editorViewModel;

    public HeatMapSettingsEditor(CameraFieldOfViewPictureParameters d)
    {
        _editorViewModel = new HeatMapsFieldOfViewViewModel(d);
    }

    public FrameworkElement SettingsControl => new FieldOfViewSettingsControl(_editorViewModel);

    public IGetCameraFieldOfViewPictureParameters CurrentSettings => _editorViewModel.Settings;
}
