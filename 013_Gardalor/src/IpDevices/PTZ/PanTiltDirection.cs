/*
 * Combinable pan and tilt directions.
 */
using System;

namespace Gardalor.IpDevices.PTZ
{
    [Flags]
    public enum PanTiltDirection
    {
        None = 0x00,

        Any = 0xFF,

        Left = 0x01,
        Top = 0x02,
        Right = 0x04,
        Bottom = 0x08,

        LeftTop = 0x10,
        RightTop = 0x20,
        RightBottom = 0x40,
        LeftBottom = 0x80,

        /// <summary>
        /// Diagonal = 0xF0 is the four corner bits 0x10 | 0x20 | 0x40 | 0x80; Any = 0xFF adds the
        /// four straight bits 0x01 to 0x08.
        /// </summary>
        Diagonal = 0xF0
    }
}
