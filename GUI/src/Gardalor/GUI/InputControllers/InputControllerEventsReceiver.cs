using System;
using Gardalor.InputControllers;

namespace Gardalor.GUI.InputControllers
{
    /// <summary>
    /// Keeps an input controller listening while it lives (the controller raises its events only then); given a
    /// viewer, it hands the controller's buttons and, for a pointer controller, its pointer to the viewer.
    /// </summary>
    public class InputControllerEventsReceiver : IDisposable
    {
        private readonly IInputController _controller;
        private readonly RtViewer _viewer;

        public InputControllerEventsReceiver(IInputController controller)
            : this(controller, null)
        {
        }

        public InputControllerEventsReceiver(IInputController controller, RtViewer viewer)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");
            _controller = controller;
            _viewer = viewer;
            if (viewer != null)
            {
                controller.ButtonDown += viewer.OnInputControllerButtonPressed;
                controller.ButtonUp += viewer.OnInputControllerButtonReleased;
                var pointer = controller as IPointerInputController;
                if (pointer != null)
                {
                    pointer.PointerMoved += viewer.OnInputControllerPointerMoved;
                    pointer.PointerPressed += viewer.OnInputControllerPointerPressed;
                    pointer.PointerReleased += viewer.OnInputControllerPointerReleased;
                    pointer.PointerWheelChanged += viewer.OnInputControllerPointerWheelChanged;
                }
            }
            controller.StartListen();
        }

        public void Dispose()
        {
            _controller.StopListen();
            if (_viewer == null)
                return;
            _controller.ButtonDown -= _viewer.OnInputControllerButtonPressed;
            _controller.ButtonUp -= _viewer.OnInputControllerButtonReleased;
            var pointer = _controller as IPointerInputController;
            if (pointer != null)
            {
                pointer.PointerMoved -= _viewer.OnInputControllerPointerMoved;
                pointer.PointerPressed -= _viewer.OnInputControllerPointerPressed;
                pointer.PointerReleased -= _viewer.OnInputControllerPointerReleased;
                pointer.PointerWheelChanged -= _viewer.OnInputControllerPointerWheelChanged;
            }
        }
    }
}
