/*
 * Shows exploration results in a data grid bound directly to the given sequence, and opens clicked
 * hyperlinks through Util.OpenHyperlink.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Configurator.CamDiscovery
{
    public partial class DevicesExploringResults
    {       
        public DevicesExploringResults(IEnumerable<DeviceExploringResult> results)
        {
            InitializeComponent();
            ReportDataGrid.ItemsSource = results;
        }
        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {           
            Util.OpenHyperlink(((Hyperlink)e.Source).NavigateUri);
        }
    }
}
