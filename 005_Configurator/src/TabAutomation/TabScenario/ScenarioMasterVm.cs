/*
 * View model with no state of its own; its constructor is empty.
 */
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabScenario
{
    internal class ScenarioMasterVm : BaseViewModel
    {
        public ScenarioMasterVm()
        {
        }
    }
}
