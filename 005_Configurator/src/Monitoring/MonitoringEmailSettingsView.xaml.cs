/*
 * User control for the monitoring email settings; ShowMessage lets code behind it show text in an
 * information box that has an OK button and an empty caption.
 */
using System.Windows.Controls;
using Gardalor.GUI;
using GUISDK.Controls;

namespace Configurator.Monitoring
{
    public partial class MonitoringEmailSettingsView : UserControl
    {
        public MonitoringEmailSettingsView()
        {
            InitializeComponent();
        }

        public void ShowMessage(string message)
        {
            McMessageBox.Show(this, message, "", McMessageBoxButton.OK, MessageBoxType.Information);
        }
    }
}
