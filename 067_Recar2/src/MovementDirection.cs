using System;

namespace Recar2
{
    /// <summary>
    /// Возможные направления движения объекта .
    /// </summary>
    [Serializable]
    public enum MovementDirection:byte
    {
        /// <summary>
        /// Направление не определено.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Снизу вверх.
        /// </summary>
        BottomUp = 1,

        /// <summary>
        /// Сверху вниз.
        /// </summary>
        TopDown = 2,

        // Names of the AutoMarshal Light analyst (046), written against another version of this enum: what they
        // meant is not known here, so the engine reports neither.
        Increase,
        Decrese
    }
}
