using System;
using System.Collections.Generic;
using Gardalor.InputControllers;

namespace InputControllers.Microdigital.PelcoD
{
    /// <summary>
    /// The events of an input controller and the helpers that raise them from what a device sent.
    /// </summary>
    public abstract class ControllerBase
    {
        public event EventHandler<InputControllerButtonEventArg> ButtonDown;
        public event EventHandler<InputControllerButtonEventArg> ButtonUp;
        public event EventHandler<AxisStateChangedEventArg> AxisStateChanged;
        public event EventHandler<PointOfViewEventArg> PointOfViewChanged;

        /// <summary>The camera that the keyboard selected last.</summary>
        public int CameraIndex { get; private set; }

        protected void FireChanged(Dictionary<InputControllerAxis, double> axisValueMap)
        {
            var handler = AxisStateChanged;
            if (handler != null)
                handler(this, new AxisStateChangedEventArg(axisValueMap));
        }

        protected void Update_CameraIndex(int index)
        {
            CameraIndex = index;
        }

        /// <summary>
        /// A key of the keyboard: pressed and released at once, as the hot input of that number.
        /// </summary>
        protected void Update_Index(int index)
        {
            var down = ButtonDown;
            if (down != null)
                down(this, new InputControllerButtonEventArg(index));
            var up = ButtonUp;
            if (up != null)
                up(this, new InputControllerButtonEventArg(index));
        }
    }
}
