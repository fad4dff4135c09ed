/*
 * WPF user control linked to Andromeda.AndromedaExternalAction by the registration attribute; its
 * constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;
using Gardalor.GUI.Action_;

[RegisterSettingsControlAttribute(typeof(Andromeda.AndromedaExternalAction))]
public partial class AndromedaExternalActionSettingsControl : System.Windows.Controls.UserControl {
	
	public AndromedaExternalActionSettingsControl() {
		this.InitializeComponent();
	}
}
