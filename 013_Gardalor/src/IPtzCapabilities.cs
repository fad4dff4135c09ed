using System;

namespace Gardalor
{
    /// <summary>
    /// Поддерживаемые направления движения PTZ-камеры.
    /// </summary>
    [Flags]
    public enum PanTiltDirection
    {
        /// <summary>
        /// Неопределённое значение (для внутреннего использования).
        /// </summary>
        None = 0x8000,

        /// <summary>
        /// Любое определённое направление (при использовании в параметрах методов).
        /// </summary>
        Any = 0x0000,

        /// <summary>
        /// Single-bit values that can be combined; Any is 0 and None is a separate high bit, so a
        /// None test must compare equality rather than use HasFlag.
        /// </summary>
        Left = 0x0001,
        Top = 0x0002,
        Right = 0x0004,
        Bottom = 0x0008,
        LeftTop = 0x0010,       
        RightTop = 0x0020,
        RightBottom = 0x0040,
        LeftBottom = 0x0080,
        /// <summary>
        /// Groups the four diagonal bits, 0xF0.
        /// </summary>
        Diagonal = LeftTop | RightTop | RightBottom | LeftBottom
    }

    /// <summary>
    /// Возможности PTZ-камеры по управлению механикой и изменению фокусного расстояния.
    /// </summary>
    [Serializable]
    public struct PtzCapabilities
    {
        public bool MoveToSupports;
        public bool AreaZoomSupports;
        public bool ZoomSupports;
        public bool AbsoluteZoomSupports;
        public bool MaxMinZoomSupports;
        public bool AutoFocusSupports;
        public bool ManualFocusSupports;
        public bool AutoIrisSupports;
        public bool ManualIrisSupports;
        public PanTiltDirection SupportedMoveDirections;
        public PanTiltDirection SupportedContiniousMoveDirections;
    }
}
