using System.Windows.Controls;

namespace Configurator.TabAutomation.TabScenario
{
    /// <summary>
    /// Interaction logic for ScenarioList.xaml
    /// </summary>
    public partial class ScenarioList : UserControl
    {
        /// <summary>
        /// Builds the visual tree declared in ScenarioList.xaml.
        /// </summary>
        public ScenarioList()
        {
            InitializeComponent();
        }
    }
}
