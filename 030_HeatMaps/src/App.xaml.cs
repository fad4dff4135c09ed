// ReSharper disable once CheckNamespace
public partial class HeatMapApp
{
	/// <summary>
	/// Calls the XAML-generated InitializeComponent to load App.xaml resources.
	/// </summary>
	public HeatMapApp()
	{
		InitializeComponent();
	}
}
