using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Gardalor.GUI.InputControllers;
using Gardalor.InputControllers;

namespace Configurator.TabCameras.TabMotionDetection
{
    /// <summary>The input controllers that may steer what a view shows (the motion and PTZ test's viewer): those the factory makes for it.</summary>
    internal static class InputControllerRequests
    {
        public static async Task<IEnumerable<IInputController>> RequestInputControllers(this FrameworkElement view)
        {
            return await InputControllerFactory.CreateControllers(new InputControllerFactorySettings(view));
        }
    }
}
