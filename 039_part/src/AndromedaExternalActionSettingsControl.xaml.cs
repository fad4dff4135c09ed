/*
 * Settings view tied by its attribute to the Andromeda external action type.
 */
using Gardalor.GUI.Action_;

[RegisterSettingsControlAttribute(typeof(Andromeda.AndromedaExternalAction))]
public partial class AndromedaExternalActionSettingsControl {
    public AndromedaExternalActionSettingsControl() {
        InitializeComponent();
    }
}
