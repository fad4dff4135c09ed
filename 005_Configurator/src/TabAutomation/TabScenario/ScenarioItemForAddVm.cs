/*
 * List entry for the event picker in the add dialog: holds an event GUID and a display name,
 * neither of which can be changed from outside. ToString returns the name, and AddScenarioVm uses
 * ScenarioId as the EventHandlers key.
 */
using System;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabScenario
{
    internal class ScenarioItemForAddVm : BaseViewModel
    {
        public ScenarioItemForAddVm(Guid scenarioId, string name)
        {
            ScenarioId = scenarioId;
            Name = name;
        }

        /// <summary>
        /// Название для вывода в списке.
        /// </summary>
        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            private set => NotifyPropertySet(() => Name, value);
        }

        /// <summary>
        /// Id события.
        /// </summary>
        public Guid ScenarioId { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
