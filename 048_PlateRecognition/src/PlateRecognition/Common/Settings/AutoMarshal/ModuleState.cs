namespace PlateRecognition.Common.Settings.AutoMarshal
{
    /// <summary>
    /// Состояние модуля
    /// </summary>
    public enum ModuleState
    {
        /// <summary>
        /// Файл лицензии или ключ не найдены
        /// </summary>        
        NotFound,

        /// <summary>
        /// Файл лицензии или ключ не найдены
        /// </summary>
        LicenseFileOrUsbKeyNotFound,

        /// <summary>
        /// Ошибка
        /// </summary>
        Error,

        /// <summary>
        /// Готов к работе
        /// </summary>
        Ready
    }
}
