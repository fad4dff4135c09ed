/*
 * Code-behind for the ScenarioMaster user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabAutomation.TabScenario
{
    public partial class ScenarioMaster : UserControl
    {
        public ScenarioMaster()
        {
            InitializeComponent();
        }
    }
}
