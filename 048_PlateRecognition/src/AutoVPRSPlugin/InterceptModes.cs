namespace AutoVPRSPlugin
{
    /// <summary>
    /// Режим перехвата
    /// </summary>
    public enum InterceptModes
    {
        /// <summary>
        /// Не используется
        /// </summary>
        None = 0,

        /// <summary>
        /// Только перехват
        /// </summary>
        OnlyIntercept = 1,

        /// <summary>
        /// Все
        /// </summary>
        All = 2,

        /// <summary>
        /// Не задан
        /// </summary>
        NotSet = 3
    }
}
