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
        TopDown = 2
    }
}
