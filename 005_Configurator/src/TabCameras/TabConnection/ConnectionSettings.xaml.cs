/*
 * Code-behind for a XAML user control; apart from loading its markup in the constructor, it has no
 * logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Generated Code from XAML")]
    public partial class ConnectionSettings : UserControl
    {
        public ConnectionSettings()
        {
            InitializeComponent();
        }
    }
}
