namespace Basic.Device.Ptz.Enums
{
    /// <summary>
    /// Представляет действие диафрагмы
    /// </summary>
    public enum IrisAction
    {
        /// <summary>
        /// Открыть диафрагму
        /// </summary>
        Open,

        /// <summary>
        /// Закрыть диафрагму
        /// </summary>
        Close
    }
}
