/// <summary>
/// Settings panel tied to the Andromeda external action by its attribute; the constructor loads its
/// XAML markup.
/// </summary>
[Gardalor.GUI.Action_.RegisterSettingsControl(typeof(Andromeda.AndromedaExternalAction))]
public class AndromedaSettingsControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
	private bool _contentLoaded;
	public AndromedaSettingsControl()
	{
		this.InitializeComponent();
	}
	/// <summary>
	/// The _contentLoaded flag makes repeat calls return early, so the markup loads only once per
	/// instance.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (this._contentLoaded)
		{
			return;
		}
		this._contentLoaded = true;
		System.Uri resourceLocator = new System.Uri("/Andromeda;component/andromedaexternalactionsettings.xaml", System.UriKind.Relative);
		System.Windows.Application.LoadComponent(this, resourceLocator);
	}
	[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
	{
		// Only sets the flag; no elements or events are wired here.
		this._contentLoaded = true;
	}
}
