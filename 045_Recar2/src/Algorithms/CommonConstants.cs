namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет набор общих констант, используемых в алгоритмах.
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        ///   Представляет стандартный заменитель для нераспознанного символа.
        /// </summary>
        public static readonly string UndefinedSymbol = "?";

        /// <summary>
        ///   Представляет стандартный заменитель для распознанного символа, не входящего в таблицу распознавания.
        /// </summary>
        public static readonly string UnrecognizedSymbol = "#";

        /// <summary>
        ///   Представляет FPS в системе.
        /// </summary>
        public const int FPS = 25;
    }
}
