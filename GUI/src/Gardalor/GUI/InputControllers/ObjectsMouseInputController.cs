using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Gardalor.InputControllers;
using Gardalor.InputControllers.Actions;

namespace Gardalor.GUI.InputControllers
{
    /// <summary>
    /// The mouse over a view (a viewer's video) as a pointer controller: its left button's presses and releases, its
    /// moves and its wheel, in the view's units, between StartListen and StopListen. It has no axes and no buttons of
    /// its own (its left button is the pointer's).
    /// </summary>
    public class ObjectsMouseInputController : IPointerInputController
    {
        private readonly FrameworkElement _view;
        private bool _listening;

        public ObjectsMouseInputController(FrameworkElement view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            _view = view;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public Guid ServiceId { get { return Guid.Empty; } }

        public string Name { get { return "Mouse"; } }

        public event EventHandler<InputControllerButtonEventArg> ButtonDown;
        public event EventHandler<InputControllerButtonEventArg> ButtonUp;
        public event EventHandler<AxisStateChangedEventArg> AxisStateChanged;
        public event EventHandler<PointOfViewEventArg> PointOfViewChanged;
        public event EventHandler<PointerEventArg> PointerMoved;
        public event EventHandler<PointerEventArg> PointerPressed;
        public event EventHandler<PointerEventArg> PointerReleased;
        public event EventHandler<PointerEventArg> PointerWheelChanged;

        public InputControllerAxis GetAxesMask()
        {
            return 0;
        }

        public List<KeyValuePair<HotInputCombination, ActionTypeBase>> GetDefaultConfiguration()
        {
            return new List<KeyValuePair<HotInputCombination, ActionTypeBase>>();
        }

        public void StartListen()
        {
            if (_listening)
                return;
            _listening = true;
            _view.MouseMove += OnMouseMove;
            _view.MouseLeftButtonDown += OnMouseLeftButtonDown;
            _view.MouseLeftButtonUp += OnMouseLeftButtonUp;
            _view.MouseWheel += OnMouseWheel;
        }

        /// <summary>From another thread (a test view disposed on the pool) the handlers are taken off on the view's.</summary>
        public void StopListen()
        {
            if (!_view.Dispatcher.CheckAccess())
            {
                _view.Dispatcher.BeginInvoke(new Action(StopListen));
                return;
            }
            if (!_listening)
                return;
            _listening = false;
            _view.MouseMove -= OnMouseMove;
            _view.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            _view.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            _view.MouseWheel -= OnMouseWheel;
        }

        private PointerEventArg ToArg(MouseEventArgs e, int wheelDelta)
        {
            return new PointerEventArg(e.GetPosition(_view), new Size(_view.ActualWidth, _view.ActualHeight), wheelDelta);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            PointerMoved?.Invoke(this, ToArg(e, 0));
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PointerPressed?.Invoke(this, ToArg(e, 0));
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PointerReleased?.Invoke(this, ToArg(e, 0));
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            PointerWheelChanged?.Invoke(this, ToArg(e, e.Delta));
        }

        public void Dispose()
        {
            StopListen();
        }
    }
}
