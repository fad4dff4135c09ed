using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Gardalor;
using Gardalor.Action_;
using Gardalor.GUI.Action_;

/// <summary>
/// Finds, among the loaded assemblies (the program's and the plug-ins'), the control marked with
/// <see cref="RegisterSettingsControlAttribute"/> for the action's type, creates it and hands it the
/// action as its data context.
/// </summary>
public class ActionSettingsControlFactory : IActionSettingsControlFactory, IService
{
    public object CreateSettingsControlFor(IAction action)
    {
        var actionType = action.GetType();
        var controlType = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(GetLoadableTypes)
            .FirstOrDefault(t => !t.IsAbstract && t.GetCustomAttributes<RegisterSettingsControlAttribute>(false)
                .Any(a => a.ActionType == actionType));
        if (controlType == null)
            throw new SettingsControlNotFoundException(actionType);

        var control = Activator.CreateInstance(controlType);
        var element = control as FrameworkElement;
        if (element != null)
            element.DataContext = action;
        return control;
    }

    private static Type[] GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null).ToArray();
        }
        catch (NotSupportedException)
        {
            // Dynamic assemblies.
            return new Type[0];
        }
    }
}
