/*
 * WPF settings control tied by attribute to AndromedaExternalAction; the constructor loads its
 * XAML-defined layout.
 */
using System.Windows.Controls;
using Gardalor.GUI.Action_;
using Andromeda;

[RegisterSettingsControl(typeof(AndromedaExternalAction))]
public partial class AndromedaExternalActionSettings : UserControl
{
    public AndromedaExternalActionSettings()
    {
        InitializeComponent();
    }
}
