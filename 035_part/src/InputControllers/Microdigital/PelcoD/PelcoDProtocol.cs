using System;

namespace InputControllers.Microdigital.PelcoD
{
    /// <summary>
    /// Bits of the first command byte of a Pelco-D frame.
    /// </summary>
    [Flags]
    public enum CommandByte1Functions : byte
    {
        FocusNear = 0x01,
        IrisOpen = 0x02,
        IrisClose = 0x04,
        CameraOnOff = 0x08,
        AutoManualScan = 0x10,
        Sense = 0x80
    }

    /// <summary>
    /// Bits of the second command byte of a Pelco-D frame; Extended (bit 0) marks an extended
    /// command, whose number is the whole byte.
    /// </summary>
    [Flags]
    public enum CommandByte2Functions : byte
    {
        Extended = 0x01,
        Right = 0x02,
        Left = 0x04,
        Up = 0x08,
        Down = 0x10,
        ZoomIn = 0x20,
        ZoomOut = 0x40,
        FocusFar = 0x80
    }

    /// <summary>
    /// Turns Pelco-D speed bytes into axis values in [-1, 1]: pan and tilt speeds run from 0 to
    /// 0x3F, and 0x40 (turbo) and above count as full speed.
    /// </summary>
    public static class AxisScaler
    {
        public const byte MaxSpeed = 0x3F;

        public static double ScaleSpeed(byte speed)
        {
            return Math.Min(speed, MaxSpeed) / (double)MaxSpeed;
        }

        /// <summary>
        /// The scaled speed, negative when the negative flag is set, positive for the positive
        /// flag, and 0 when neither or both are set.
        /// </summary>
        public static double ValueBy2Flags(CommandByte2Functions command, CommandByte2Functions negative, CommandByte2Functions positive, byte speed)
        {
            bool isNegative = command.HasFlag(negative), isPositive = command.HasFlag(positive);
            if (isNegative == isPositive)
                return 0;
            return isNegative ? -ScaleSpeed(speed) : ScaleSpeed(speed);
        }
    }
}
