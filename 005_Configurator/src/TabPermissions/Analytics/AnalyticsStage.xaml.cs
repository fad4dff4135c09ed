/*
 * Code-behind for the analytics permissions view, which only loads its XAML-defined layout.
 */
namespace Configurator.TabPermissions.Analytics
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class AnalyticsStage : UserControl
    {
        public AnalyticsStage()
        {
            InitializeComponent();
        }
    }
}
