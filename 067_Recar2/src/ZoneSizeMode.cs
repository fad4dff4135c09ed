using System;

namespace Recar2
{
    /// <summary>
    /// Возможные режимы задания размера для зоны локализации и распознавания.
    /// </summary>
    [Serializable]
    public enum ZoneSizeMode
    {
        /// <summary>
        /// Относительный размер. Задаётся значением в диапазоне [0, 1],
        /// которое есть отношение соответствующих размеров зоны и дороги.
        /// </summary>
        Relative = 0,

        /// <summary>
        /// Размер в пикселях.
        /// </summary>
        Pixel = 1
    }
}
