/*
 * Code-behind for the secondary-object automation view, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabAutomation
{
    /// <summary>
    /// Interaction logic for AutomationViewForSecObject.xaml
    /// </summary>
    public partial class AutomationViewForSecObject : UserControl
    {
        public AutomationViewForSecObject()
        {
            InitializeComponent();
        }
    }
}
