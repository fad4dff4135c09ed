using System.Windows.Controls;

namespace Configurator.TabServers.Monitoring
{
	/// <summary>
	/// Interaction logic for MonitoringSettings.xaml
	/// </summary>
	public partial class MonitoringSettings : UserControl
	{
		/// <summary>
		/// Monitoring settings panel; the push interval choice is made in the XAML combo box.
		/// </summary>
		public MonitoringSettings()
		{
			InitializeComponent();
		}
	}
}
