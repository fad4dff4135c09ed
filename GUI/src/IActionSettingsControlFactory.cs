using System;
using Gardalor.Action_;

/// <summary>
/// Makes the control that edits the settings of a scenario's or a scheduled task's action
/// (the plug-ins mark theirs with <see cref="Gardalor.GUI.Action_.RegisterSettingsControlAttribute"/>).
/// </summary>
public interface IActionSettingsControlFactory
{
    /// <summary>A new settings control for the action; throws <see cref="SettingsControlNotFoundException"/> where its type has none.</summary>
    object CreateSettingsControlFor(IAction action);
}

/// <summary>No settings control is registered for the action's type.</summary>
public class SettingsControlNotFoundException : Exception
{
    public SettingsControlNotFoundException(Type actionType)
        : base("No settings control is registered for the action " + actionType.FullName)
    {
    }
}
