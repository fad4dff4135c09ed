using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gardalor.InputControllers;
using Gardalor.InputControllers.Actions;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI
{
    /// <summary>
    /// The live viewer's camera steering (the configurator's motion and PTZ test): the keyboard, a pointer over the
    /// video and the buttons of an input controller turn into PTZ commands to the channel played, through its
    /// command processor (IChannelCommandProcessor), when the params say the channel is a PTZ one.
    /// </summary>
    public partial class RtViewer
    {
        /// <summary>The speed of the moves and zooms that a key or a button starts (the devices take 1 to 7).</summary>
        private const int PtzSpeed = 4;

        /// <summary>A drag smaller than this (in the view's units) is a click: the camera turns to the point.</summary>
        private const double MinDragSize = 8;

        private Key _ptzKey = Key.None;
        private PointerEventArg _pressed;
        private PointerEventArg _pointer;
        private bool _continuousButtonAction;

        /// <summary>A key pressed over the viewer: arrows move the camera, + and - zoom, Home sends it home, until the key is released.</summary>
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsRepeat && e.Key == _ptzKey)
            {
                e.Handled = true;
                return;
            }
            RawPtzCommand command;
            switch (e.Key)
            {
                case Key.Left:
                    command = new RawStartMovePtzCommand(ShownStream, -PtzSpeed, 0);
                    break;
                case Key.Right:
                    command = new RawStartMovePtzCommand(ShownStream, PtzSpeed, 0);
                    break;
                case Key.Up:
                    command = new RawStartMovePtzCommand(ShownStream, 0, PtzSpeed);
                    break;
                case Key.Down:
                    command = new RawStartMovePtzCommand(ShownStream, 0, -PtzSpeed);
                    break;
                case Key.Add:
                case Key.OemPlus:
                    command = new RawStartZoomPtzCommand(PtzSpeed);
                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    command = new RawStartZoomPtzCommand(-PtzSpeed);
                    break;
                case Key.Home:
                    command = new RawGoHomePtzCommand();
                    break;
                default:
                    return;
            }
            if (SendPtzCommand(command))
            {
                _ptzKey = command is RawGoHomePtzCommand ? Key.None : e.Key;
                e.Handled = true;
            }
        }

        /// <summary>The key that started a move or zoom is released: the camera stops.</summary>
        public void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (_ptzKey == Key.None || e.Key != _ptzKey)
                return;
            _ptzKey = Key.None;
            e.Handled = SendPtzCommand(new RawStopPtzCommand());
        }

        public void OnInputControllerPointerPressed(object sender, PointerEventArg e)
        {
            _pressed = _pointer = e;
        }

        public void OnInputControllerPointerMoved(object sender, PointerEventArg e)
        {
            if (_pressed != null)
                _pointer = e;
        }

        /// <summary>A click turns the camera to the point; a drag shows the rectangle drawn (in the view's frame).</summary>
        public void OnInputControllerPointerReleased(object sender, PointerEventArg e)
        {
            var pressed = _pressed;
            _pressed = _pointer = null;
            if (pressed == null)
                return;
            var rect = new Rect(pressed.Position, e.Position);
            if (rect.Width < MinDragSize || rect.Height < MinDragSize)
                SendPtzCommand(new RawMoveToPtzCommand(ShownStream, e.Position, e.ViewSize));
            else
                SendPtzCommand(new RawShowRectPtzCommand(ShownStream, rect, e.ViewSize));
        }

        /// <summary>The wheel zooms one step in (away from the user) or out.</summary>
        public void OnInputControllerPointerWheelChanged(object sender, PointerEventArg e)
        {
            if (e.WheelDelta != 0)
                SendPtzCommand(new RawZoomPtzCommand(e.WheelDelta > 0 ? 1 : -1));
        }

        /// <summary>
        /// A controller's button: the PTZ action that the controller's configuration binds to it (moves, focus,
        /// auto focus, a preset); a continuous one lasts until the button is released.
        /// </summary>
        public void OnInputControllerButtonPressed(object sender, InputControllerButtonEventArg e)
        {
            var controller = sender as IInputController;
            if (controller == null)
                return;
            var action = (controller.GetDefaultConfiguration() ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<HotInputCombination, ActionTypeBase>>())
                .Where(pair => pair.Key != null && pair.Key.PrimaryButton == e.Code && !pair.Key.SecondaryButton.HasValue)
                .Select(pair => pair.Value)
                .FirstOrDefault();
            var command = ToPtzCommand(action);
            if (command != null && SendPtzCommand(command))
                _continuousButtonAction = action.IsContinious;
        }

        public void OnInputControllerButtonReleased(object sender, InputControllerButtonEventArg e)
        {
            if (!_continuousButtonAction)
                return;
            _continuousButtonAction = false;
            SendPtzCommand(new RawStopPtzCommand());
        }

        private RawPtzCommand ToPtzCommand(ActionTypeBase action)
        {
            if (action is MoveLeftActionType)
                return new RawStartMovePtzCommand(ShownStream, -PtzSpeed, 0);
            if (action is MoveRightActionType)
                return new RawStartMovePtzCommand(ShownStream, PtzSpeed, 0);
            if (action is MoveUpActionType)
                return new RawStartMovePtzCommand(ShownStream, 0, PtzSpeed);
            if (action is MoveDownActionType)
                return new RawStartMovePtzCommand(ShownStream, 0, -PtzSpeed);
            if (action is FocusFarActionType)
                return new RawStartChangeFocusPtzCommand(PtzSpeed);
            if (action is FocusNearActionType)
                return new RawStartChangeFocusPtzCommand(-PtzSpeed);
            if (action is AutoFocusActionType)
                return new RawSetAutoFoucsPtzCommand();
            var preset = action as PresetActionType;
            return preset == null ? null : new RawGoToPresetPtzCommand(preset.PresetOrderNum);
        }

        /// <summary>The stream shown, against which the moves are measured.</summary>
        private StreamTypes ShownStream
        {
            get
            {
                var rtParams = _initParams as RtViewerInitParams;
                return rtParams != null && rtParams.PreferableStreamType == PreferableStreamTypes.Alternative ? StreamTypes.Alternative : StreamTypes.Main;
            }
        }

        /// <summary>Sends the command to the channel played if it is a PTZ one with a command processor; false if not sent.</summary>
        private bool SendPtzCommand(RawPtzCommand command)
        {
            var rtParams = _initParams as RtViewerInitParams;
            var channel = CurChannel;
            if (rtParams == null || !rtParams.IsPtzEnabled || channel == null || channel.CommandProcessor == null)
                return false;
            try
            {
                channel.CommandProcessor.ExecCommand(command, false);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, "PTZ command " + command.GetType().Name + " to channel " + ChannelId);
            }
            return true;
        }
    }
}
