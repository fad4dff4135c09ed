namespace Basic.Device.Ptz.Enums
{
    /// <summary>
    /// Представляет действие фокусировки
    /// </summary>
    public enum FocusAction
    {
        /// <summary>
        /// На ближний план
        /// </summary>
        Near,

        /// <summary>
        /// На дальний план
        /// </summary>
        Far,

        /// <summary>
        /// Остановить
        /// </summary>
        Stop,

        /// <summary>
        /// Автоматический
        /// </summary>
        Auto
    }
}
