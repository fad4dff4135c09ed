/*
 * Turns Pelco-D frames arriving on a serial link into axis and camera-index updates for the input
 * controller framework. StartListen subscribes to the link's BytesReceived event and opens the
 * port; StopListen and Dispose undo both. Each frame goes through ParseBytes: a wrong start byte
 * is dropped, an all-zero frame resets all axes, extended command 7 selects a camera index, and
 * anything else becomes pan, tilt, zoom and focus values. Update_CameraPosition remembers the last
 * reported value of each axis and raises FireChanged only with the axes that actually moved.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Gardalor.InputControllers;
using Gardalor.InputControllers.Actions;
using InputControllers.Microdigital.PelcoD;

public class PelcoDController : ControllerBase, IInputController, IDisposable
{
    #region Fields

    private readonly Guid _id;

    private readonly SerialLink _controller;

    /// <summary>
    /// Last reported values of the four axes, all starting at 0, so an all-zero frame on a fresh
    /// controller fires no event.
    /// </summary>
    private double _lastX;

    private double _lastY;

    private double _lastZ;

    private double _lastU;

    #endregion Fields
     
    #region Constructors

    public PelcoDController(Guid id, SerialLink controller)
    {
        _id = id;
        _controller = controller;
    }

    #endregion Constructors

    #region Properties

    public Guid Id
    {
        get { return _id; }
    }

    public Guid ServiceId
    {
        // The GUID of the finder type, taken from the Guid attribute on that class, so every
        // controller it creates reports the same service id.
        get { return typeof (ControllerDeviceFinder).GUID; }
    }

    public string Name
    {
        get { return "Microdigital WTX-1200A [Main Monitor]"; }
    }

    #endregion Properties

    #region Public methods

    public InputControllerAxis GetAxesMask()
    {
        // The fourth axis, RX, carries the focus value computed as u in ProcessJoystickCommand.
        return  InputControllerAxis.X
                | InputControllerAxis.Y
                | InputControllerAxis.Z
                | InputControllerAxis.RX;
    }

    public List<KeyValuePair<HotInputCombination, ActionTypeBase>> GetDefaultConfiguration()
    {
        // Each axis gets one action per sign, buttons 1 to 10 map to presets 1 to 10, and buttons
        // 71 to 80 map to tours 1 to 10, so button n selects tour n minus 70.
        return new List<KeyValuePair<HotInputCombination, ActionTypeBase>>
        {
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.X, AxisValueSign.Negative), new MoveLeftActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.X, AxisValueSign.Positive), new MoveRightActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.Y, AxisValueSign.Positive), new MoveUpActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.Y, AxisValueSign.Negative), new MoveDownActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.Z, AxisValueSign.Positive), new ZoomInActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.Z, AxisValueSign.Negative), new ZoomOutActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.RX, AxisValueSign.Negative), new FocusNearActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(InputControllerAxis.RX, AxisValueSign.Positive), new FocusFarActionType()),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(1), new PresetActionType(1)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(2), new PresetActionType(2)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(3), new PresetActionType(3)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(4), new PresetActionType(4)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(5), new PresetActionType(5)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(6), new PresetActionType(6)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(7), new PresetActionType(7)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(8), new PresetActionType(8)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(9), new PresetActionType(9)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(10), new PresetActionType(10)),
            // For Tours
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(71), new SetTourActionType(1)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(72), new SetTourActionType(2)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(73), new SetTourActionType(3)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(74), new SetTourActionType(4)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(75), new SetTourActionType(5)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(76), new SetTourActionType(6)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(77), new SetTourActionType(7)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(78), new SetTourActionType(8)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(79), new SetTourActionType(9)),
            new KeyValuePair<HotInputCombination, ActionTypeBase>(new HotInputCombination(80), new SetTourActionType(10)),
        };
    }

    public void Dispose()
    {
        StopListen();
    }

    public void StartListen()
    {
        // The handler is attached before the port opens so frames arriving right after opening are
        // not missed; if opening fails the handler stays attached and the error is only logged.
        _controller.BytesReceived += ControllerOnBytesReceived;
        
        try
        {
            _controller.OpenPort();
        }
        catch (Exception ex)
        {
            LogHub.Logger.LogException(ex, "Error while opening COM port");
        }
    }
    
    public void StopListen()
    {
        // The handler is detached before closing, so no frame is parsed during or after the close;
        // a failed close is logged and not rethrown.
        _controller.BytesReceived -= ControllerOnBytesReceived;
        
        try
        {
            _controller.ClosePort();
        }
        catch (Exception ex)
        {
            LogHub.Logger.LogException(ex, "Error while closing COM port");
        }
    }

    #endregion Public methods

    #region Private methods

    private void ControllerOnBytesReceived(object sender, DataReceivedEventArgs e)
    {
        ParseBytes(e.Bytes);
    }

    private void ParseBytes(ReceivedFrame frame)
    {
        // http://pelco.com/sites/default/files/Assets/Manuals/PelcoPDF/D-Bit/96-00005-not6/96-00005-not6.pdf
        // Page 6 of 21
        byte firstByte = frame[0];
        // A frame must start with the sync byte 0xFF; anything else is logged and ignored.
        if (firstByte != 0xFF)
        {
            LogHub.Logger.LogInfo(string.Format("Got wrong starting byte = {0}", firstByte.ToString("X2")));
            return;
        }

        // Second byte is always an address which we don't care about
        var command1 = frame[2];
        // Bytes 2 and 3 hold the command flags, byte 4 the pan speed and byte 5 the tilt speed.
        var command2 = frame[3];
        var panByte = frame[4];
        var tiltByte = frame[5];

        // This check runs before flag decoding, so a release frame always zeroes every axis even
        // though no direction flag is set.
        if (command1 == 0 && command2 == 0 && panByte == 0 && tiltByte == 0)
        {
            // All zeroes means the user released the joystick.
            // Reset everything
            Update_CameraPosition(0, 0, 0, 0);
            return;
        }

        var command1Functions = (CommandByte1Functions)command1;
        var command2Functions = (CommandByte2Functions)command2;

        // A frame counts as extended only when command byte 1 is empty and command byte 2 has the
        // Extended flag; the tilt byte is then passed on as the data value.
        if ((byte)command1Functions == 0
            && command2Functions.HasFlag(CommandByte2Functions.Extended))
        {
            ProcessExtendedCommand(command2, tiltByte);
        }
        else
        {
            // All the rest commands goes here
            ProcessJoystickCommand(command1Functions, command2Functions, panByte, tiltByte);
        }
    }

    private void ProcessExtendedCommand(byte extendedCommand, byte data)
    {
        // Only the whole command byte 7 is handled; for example a frame with command2 7 and tilt
        // byte 3 sets both the camera index and the index to 3, and every other extended value is
        // only logged.
        if (extendedCommand == 7)
        {
            Update_CameraIndex(data);
            Update_Index(data);
            return;
        }

        LogHub.Logger.LogInfo(string.Format("Got wrong extended command byte = {0}", extendedCommand.ToString("X2")));
    }

    private void ProcessJoystickCommand(CommandByte1Functions command1, CommandByte2Functions command2, byte panByte, byte tiltByte)
    {
        // The first flag of each pair matches the Negative sign and the second the Positive sign
        // used in GetDefaultConfiguration, with the speed byte giving the magnitude.
        double x = AxisScaler.ValueBy2Flags(command2, CommandByte2Functions.Left, CommandByte2Functions.Right, panByte);
        double y = AxisScaler.ValueBy2Flags(command2, CommandByte2Functions.Down, CommandByte2Functions.Up, tiltByte);
        // Zoom has no speed byte in the frame, so a fixed speed of 0x1F is passed for it.
        double z = AxisScaler.ValueBy2Flags(command2, CommandByte2Functions.ZoomOut, CommandByte2Functions.ZoomIn, 0x1F);

        double u = 0;
        // FocusNear in command byte 1 is checked first, so it wins when FocusFar is also set in
        // command byte 2; near gives a negative u and far a positive one, matching FocusNear on RX
        // Negative.
        if (command1.HasFlag(CommandByte1Functions.FocusNear))
            u = -AxisScaler.ScaleSpeed(0x1F);
        else if (command2.HasFlag(CommandByte2Functions.FocusFar))
            u = AxisScaler.ScaleSpeed(0x1F);

        // Do the actual ui updating
        Update_CameraPosition(x, y, z, u);
    }

    private void Update_CameraPosition(double x, double y, double z, double u)
    {
        var axisUpdate = new Dictionary<InputControllerAxis, double>(4);

        // A change under 0.001 is treated as no change, and the stored value is not moved either,
        // so slow drift is measured from the last reported value: with _lastX 0.5, an x of 0.5004
        // is skipped while 0.502 is reported.
        if (Math.Abs(x - _lastX) > 0.001)
        {
            _lastX = x;
            axisUpdate.Add(InputControllerAxis.X, _lastX);
        }

        if (Math.Abs(y - _lastY) > 0.001)
        {
            _lastY = y;
            axisUpdate.Add(InputControllerAxis.Y, _lastY);
        }

        if (Math.Abs(z - _lastZ) > 0.001)
        {
            _lastZ = z;
            axisUpdate.Add(InputControllerAxis.Z, _lastZ);
        }

        if (Math.Abs(u - _lastU) > 0.001)
        {
            _lastU = u;
            axisUpdate.Add(InputControllerAxis.RX, _lastU);
        }


        // FireChanged is skipped when no axis moved, so repeated identical frames produce no
        // events.
        if (axisUpdate.Count > 0)
        {
            FireChanged(axisUpdate);
        }
    }

    #endregion Private methods
}
