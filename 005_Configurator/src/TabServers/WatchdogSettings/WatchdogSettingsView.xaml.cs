/*
 * Code-behind that only loads the watchdog settings XAML layout.
 */
using System.Windows.Controls;

namespace Configurator.TabServers.WatchdogSettings
{
	internal partial class WatchdogSettingsView : UserControl
	{
		public WatchdogSettingsView()
		{
			InitializeComponent();
		}
	}
}
