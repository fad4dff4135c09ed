/*
 * List entry for the action picker in the add dialog: pairs an action type with a display name.
 * Both are fixed after construction, and ToString returns the name so the entry can be shown as
 * plain text.
 */
using System;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabScenario
{
    internal class ActionItemForAddVm : BaseViewModel
    {
        public ActionItemForAddVm(Type actionType, string name)
        {
            ActionType = actionType;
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
        /// Тип действия.
        /// </summary>
        public Type ActionType { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
