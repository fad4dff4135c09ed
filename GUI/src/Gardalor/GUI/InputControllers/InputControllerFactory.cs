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

    /// <summary>
    /// Makes the input controllers of a view: the mouse over it (ObjectsMouseInputController) and the devices that the
    /// input-controller services registered by the plug-ins find (PluginManager.InputControllerServices).
    /// </summary>
    public static class InputControllerFactory
    {
        public static async Task<List<IInputController>> CreateControllers(InputControllerFactorySettings settings)
        {
            var controllers = new List<IInputController> { new ObjectsMouseInputController(settings.View) };
            controllers.AddRange(await FindServicesControllers(PluginManager.Instance.InputControllerServices));
            return controllers;
        }

        /// <summary>
        /// The controllers of the devices that each service (a type of IInputControllerService) finds; a service that finds
        /// none, or fails (logged in the client's log), gives none.
        /// </summary>
        public static async Task<List<IInputController>> FindServicesControllers(IEnumerable<Type> services)
        {
            var controllers = new List<IInputController>();
            foreach (var type in services)
            {
                try
                {
                    var service = (IInputControllerService)Activator.CreateInstance(type, true);
                    var found = await service.FindDevicesAsync();
                    if (found != null)
                        controllers.AddRange(found);
                }
                catch (Exception e)
                {
                    PluginManager.Instance.LogManager?.LogException(e, "Input controller service " + type.FullName + " failed");
                }
            }
            return controllers;
        }
    }

    /// <summary>The input controllers' configuration does not hold (the old motion test logs it and goes on without a controller).</summary>
    public class ConfigurationValidationException : Exception
    {
    }
}
