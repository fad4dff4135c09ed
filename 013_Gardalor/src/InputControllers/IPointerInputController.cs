using System;
using System.Windows;

namespace Gardalor.InputControllers
{
    /// <summary>
    /// A pointer (mouse) controller over a view: besides the buttons of an input controller it reports where the
    /// pointer is, its presses and releases, and the wheel. Events are raised only between StartListen and StopListen.
    /// </summary>
    public interface IPointerInputController : IInputController
    {
        event EventHandler<PointerEventArg> PointerMoved;
        event EventHandler<PointerEventArg> PointerPressed;
        event EventHandler<PointerEventArg> PointerReleased;
        event EventHandler<PointerEventArg> PointerWheelChanged;
    }

    /// <summary>Where the pointer is over its view (in the view's units), its size, and the wheel's turn (0 but for the wheel).</summary>
    public class PointerEventArg : EventArgs
    {
        public PointerEventArg(Point position, Size viewSize, int wheelDelta)
        {
            Position = position;
            ViewSize = viewSize;
            WheelDelta = wheelDelta;
        }

        public Point Position { get; private set; }

        public Size ViewSize { get; private set; }

        public int WheelDelta { get; private set; }
    }
}
