using System;

namespace Basic.Device.Ptz.Enums
{
    /// <summary>
    /// Представляет направления движения камеры
    /// </summary>
    [Flags]
    public enum PtzMoveDirection
    {
        /// <summary>
        /// Diagonals combine flags: Left | Up is 5. Zero has no name.
        /// </summary>
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8
    }
}
