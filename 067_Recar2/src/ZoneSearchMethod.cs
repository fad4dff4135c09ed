using System;

namespace Recar2
{
    /// <summary>
    /// Возможные методы поиска на картинке зоны, определяющие способ расположения на картинке пластин при мультилокализации.
    /// </summary>
    [Serializable]
    public enum ZoneSearchMethod
    {
        /// <summary>
        /// Приоритет распознавания на наиболее удаления от камеры.
        /// </summary>
        FirstGood = 0,

        /// <summary>
        /// Последовательный поиск всех расположенных на изображении пластин.
        /// </summary>
        ProcessAll = 1
    }
}
