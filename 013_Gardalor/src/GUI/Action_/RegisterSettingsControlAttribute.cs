using System;

namespace Gardalor.GUI.Action_
{
    /// <summary>
    /// Marks a client control as the settings editor of an external action type, so the client can
    /// show it when that action is set up in a scenario.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RegisterSettingsControlAttribute : Attribute
    {
        public RegisterSettingsControlAttribute(Type actionType)
        {
            ActionType = actionType;
        }

        public Type ActionType { get; }
    }
}
