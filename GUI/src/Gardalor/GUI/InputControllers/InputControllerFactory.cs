using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Gardalor.InputControllers;

namespace Gardalor.GUI.InputControllers
{
    /// <summary>What the input controllers of a view are made for: the view whose mouse steers.</summary>
    public class InputControllerFactorySettings
    {
        public InputControllerFactorySettings(FrameworkElement view)
        {
            View = view;
        }

        public FrameworkElement View { get; private set; }
    }

    /// <summary>Makes the input controllers of a view: the mouse over it (ObjectsMouseInputController).</summary>
    public static class InputControllerFactory
    {
        public static Task<List<IInputController>> CreateControllers(InputControllerFactorySettings settings)
        {
            var controllers = new List<IInputController> { new ObjectsMouseInputController(settings.View) };
            return Task.FromResult(controllers);
        }
    }

    /// <summary>The input controllers' configuration does not hold (the old motion test logs it and goes on without a controller).</summary>
    public class ConfigurationValidationException : Exception
    {
    }
}
