/*
 * Code-behind for the AddScenarioVm dialog view; it only loads XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabAutomation.TabScenario
{
    public partial class AddScenario : UserControl
    {
        public AddScenario()
        {
            InitializeComponent();
        }
    }
}
