namespace PlateRecognition.Common
{
    /// <summary>
    /// Доступ к менеджеру локализации
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// Менеджер локализации
        /// </summary>
        public static Localization.ILocalizationManager LocManager;
    }
}
