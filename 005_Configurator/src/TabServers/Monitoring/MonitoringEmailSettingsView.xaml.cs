/*
 * Code-behind for the monitoring email settings view, letting callers show an informational
 * message over it.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor.GUI;
using GUISDK.Controls;

namespace Configurator.TabServers.Monitoring
{
	public partial class MonitoringEmailSettingsView : UserControl
	{
		public MonitoringEmailSettingsView()
		{
			InitializeComponent();
		}

		public void ShowMessage(string message)
		{
			// The box is owned by this control, has no caption and offers only OK.
			McMessageBox.Show(this, message, string.Empty, McMessageBoxButton.Ok, MessageBoxType.StatusInformation);
		}
	}
}
