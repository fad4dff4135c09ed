/*
 * Collects credentials for the listed devices. Rows are edited in the grid, and one login and
 * password can be copied to every device at once. Continue sets the host window's DialogResult to
 * true and closes it. Edits land on the device objects the caller passed in.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Configurator.CamDiscovery.DiscoveryProcessing;
using GUISDK.Helpers;

namespace Configurator.CamDiscovery
{    
    public partial class RequestAuthDataControl
    {
        public RequestAuthDataControl(IEnumerable<CallevelGorizontDevInfo> deviceList)
        {
            InitializeComponent();
            DevicesDataGrid.ItemsSource = deviceList;
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Util.OpenHyperlink(((Hyperlink)e.Source).NavigateUri);
        }	        	

        private void TbApplyGroupLpClick(object sender, RoutedEventArgs e)
        {
            // Writes the shared login and password into every listed device. This throws if
            // ItemsSource is not a sequence of CallevelGorizontDevInfo.
            foreach(var dev in DevicesDataGrid.ItemsSource as IEnumerable<CallevelGorizontDevInfo>)
            {               
                dev.Login = tbGroupLogin.Text;
                dev.Password = tbGroupPassword.Password;
            }                      
        }

        private void TbContinueClick(object sender, RoutedEventArgs e)
        {
            // The visual tree is searched for the hosting window; if none is found, Continue does
            // nothing.
            Window window = (this as DependencyObject).FindAncestor<Window>();
            if (window == null) return;

            window.DialogResult = true;
            window.Close();
        }

        private void OnDevicesDataGridLostFocus(object sender, RoutedEventArgs e)
        {            
            // Clearing the selection when the grid loses focus removes the highlighted row.
            DevicesDataGrid.SelectedIndex = -1;
        }               
    }
}
