namespace Basic.Device.Ptz.Enums
{
    /// <summary>
    /// Представляет действия масштабирования
    /// </summary>
    public enum ZoomAction
    {
        /// <summary>
        /// Приблизить
        /// </summary>
        Tele,
        
        /// <summary>
        /// Удалить
        /// </summary>
        Wide,

        /// <summary>
        /// Остановить масштабирование
        /// </summary>
        Stop
    }
}
