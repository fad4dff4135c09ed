using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// What the client knows of one registered action type: the type, its display name and whether
    /// scenarios may use it.
    /// </summary>
    public class ActionDescription
    {
        public Type ActionType { get; set; }

        /// <summary>Display name, from <see cref="ActionGUIName"/>.</summary>
        public string GUIName { get; set; }

        /// <summary>The display name under the name that the scenario lists read.</summary>
        public string Name
        {
            get { return GUIName; }
        }

        /// <summary>The action takes the event that started it (<see cref="ActionNeedsEventArgument"/>): scheduled tasks, which have none, do not offer it.</summary>
        public bool NeedsEventArgument { get; set; }

        /// <summary>False for types marked <see cref="ActionNotUsedInScenarios"/>.</summary>
        public bool IsUsedInScenarios { get; set; }
    }
}
