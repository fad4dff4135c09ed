namespace CameraView.Localization {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Localization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
                
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CameraView.Localization.Localization", typeof(Localization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Screenshot ({0}).
        /// </summary>
        public static string ActionScreenshot {
            get {
                return ResourceManager.GetString("ActionScreenshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть в новом окне.
        /// </summary>
        public static string ArchiveContextMenuItemText {
            get {
                return ResourceManager.GetString("ArchiveContextMenuItemText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите время.
        /// </summary>
        public static string ArchiveGoToTimeFrame {
            get {
                return ResourceManager.GetString("ArchiveGoToTimeFrame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воспроизвести назад.
        /// </summary>
        public static string ArchivePlayBack {
            get {
                return ResourceManager.GetString("ArchivePlayBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воспроизвести вперед.
        /// </summary>
        public static string ArchivePlayForward {
            get {
                return ResourceManager.GetString("ArchivePlayForward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость воспроизведения.
        /// </summary>
        public static string ArchiveSpeed {
            get {
                return ResourceManager.GetString("ArchiveSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановить.
        /// </summary>
        public static string ArchiveStop {
            get {
                return ResourceManager.GetString("ArchiveStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Архив.
        /// </summary>
        public static string ArchiveString {
            get {
                return ResourceManager.GetString("ArchiveString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат изображения.
        /// </summary>
        public static string AspectRatio {
            get {
                return ResourceManager.GetString("AspectRatio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить формат.
        /// </summary>
        public static string AutoRatioRadioButtonText {
            get {
                return ResourceManager.GetString("AutoRatioRadioButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Буферизация {0}%.
        /// </summary>
        public static string BufferingStatString {
            get {
                return ResourceManager.GetString("BufferingStatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Буферизация....
        /// </summary>
        public static string BufferingStatusString {
            get {
                return ResourceManager.GetString("BufferingStatusString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Преключить язык.
        /// </summary>
        public static string ChangeLanguageString {
            get {
                return ResourceManager.GetString("ChangeLanguageString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подключения.
        /// </summary>
        public static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер окна: {0} x {1}.
        /// </summary>
        public static string ContainerSizeString {
            get {
                return ResourceManager.GetString("ContainerSizeString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отображаемая ширина: {0} px.
        /// </summary>
        public static string DisplayingStatString {
            get {
                return ResourceManager.GetString("DisplayingStatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить H264.
        /// </summary>
        public static string EnableH264 {
            get {
                return ResourceManager.GetString("EnableH264", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец архива.
        /// </summary>
        public static string EndOfArchiveString {
            get {
                return ResourceManager.GetString("EndOfArchiveString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Стретчинг.
        /// </summary>
        public static string FillRatioRadioButtonText {
            get {
                return ResourceManager.GetString("FillRatioRadioButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кадровая частота.
        /// </summary>
        public static string FrameRate {
            get {
                return ResourceManager.GetString("FrameRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кадровая частота {0} fps. Частота звука {1} Hz. 
        ///Фактическая частота кадров {2} fps.
        /// </summary>
        public static string FrameRateWarning {
            get {
                return ResourceManager.GetString("FrameRateWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полноэкранный режим.
        /// </summary>
        public static string FullScreenModeContextMenuItemText {
            get {
                return ResourceManager.GetString("FullScreenModeContextMenuItemText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 1.
        /// </summary>
        public static string GridType1 {
            get {
                return ResourceManager.GetString("GridType1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 10.
        /// </summary>
        public static string GridType10 {
            get {
                return ResourceManager.GetString("GridType10", resourceCulture);
            }
        }
        
        public static string GridType100 {
            get {
                return ResourceManager.GetString("GridType100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 12.
        /// </summary>
        public static string GridType12 {
            get {
                return ResourceManager.GetString("GridType12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 13.
        /// </summary>
        public static string GridType13 {
            get {
                return ResourceManager.GetString("GridType13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 16.
        /// </summary>
        public static string GridType16 {
            get {
                return ResourceManager.GetString("GridType16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 2.
        /// </summary>
        public static string GridType2 {
            get {
                return ResourceManager.GetString("GridType2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 20.
        /// </summary>
        public static string GridType20 {
            get {
                return ResourceManager.GetString("GridType20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 24.
        /// </summary>
        public static string GridType24 {
            get {
                return ResourceManager.GetString("GridType24", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 25.
        /// </summary>
        public static string GridType25 {
            get {
                return ResourceManager.GetString("GridType25", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 36.
        /// </summary>
        public static string GridType36 {
            get {
                return ResourceManager.GetString("GridType36", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 4.
        /// </summary>
        public static string GridType4 {
            get {
                return ResourceManager.GetString("GridType4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 6.
        /// </summary>
        public static string GridType6 {
            get {
                return ResourceManager.GetString("GridType6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 64.
        /// </summary>
        public static string GridType64 {
            get {
                return ResourceManager.GetString("GridType64", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 7.
        /// </summary>
        public static string GridType7 {
            get {
                return ResourceManager.GetString("GridType7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 8.
        /// </summary>
        public static string GridType8 {
            get {
                return ResourceManager.GetString("GridType8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 9.
        /// </summary>
        public static string GridType9 {
            get {
                return ResourceManager.GetString("GridType9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скрыть канал.
        /// </summary>
        public static string HideChannelMenuItemText {
            get {
                return ResourceManager.GetString("HideChannelMenuItemText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файлы изображений (*.jpg)|*.jpg|Все файлы (*.*)|*.*.
        /// </summary>
        public static string ImageFilesFilter {
            get {
                return ResourceManager.GetString("ImageFilesFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя или пароль неверны.
        /// </summary>
        public static string IncorrentLogin {
            get {
                return ResourceManager.GetString("IncorrentLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход.
        /// </summary>
        public static string LoginButtonText {
            get {
                return ResourceManager.GetString("LoginButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выйти.
        /// </summary>
        public static string LogOutButtonToolTip {
            get {
                return ResourceManager.GetString("LogOutButtonToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет связи.
        /// </summary>
        public static string NoConnectionText {
            get {
                return ResourceManager.GetString("NoConnectionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разрешение изображения: {0} x {1} px.
        /// </summary>
        public static string PictureResolutionString {
            get {
                return ResourceManager.GetString("PictureResolutionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить звук.
        /// </summary>
        public static string PlaySound {
            get {
                return ResourceManager.GetString("PlaySound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получено {0} Кб.
        /// </summary>
        public static string ReceivingStatString {
            get {
                return ResourceManager.GetString("ReceivingStatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос потока....
        /// </summary>
        public static string RequestingStreamStatusString {
            get {
                return ResourceManager.GetString("RequestingStreamStatusString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить настройки.
        /// </summary>
        public static string SaveSettingsButtonText {
            get {
                return ResourceManager.GetString("SaveSettingsButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор камер.
        /// </summary>
        public static string SelectChannelMenuItemText {
            get {
                return ResourceManager.GetString("SelectChannelMenuItemText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор видеоканалов.
        /// </summary>
        public static string SelectChannelWindowsTitle {
            get {
                return ResourceManager.GetString("SelectChannelWindowsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки.
        /// </summary>
        public static string SettingsButtonTooltip {
            get {
                return ResourceManager.GetString("SettingsButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки подключения.
        /// </summary>
        public static string SettingsWindowsTitle {
            get {
                return ResourceManager.GetString("SettingsWindowsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дебаг.
        /// </summary>
        public static string ShowDebugInfo {
            get {
                return ResourceManager.GetString("ShowDebugInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймштамп {0}.
        /// </summary>
        public static string TimestampStatString {
            get {
                return ResourceManager.GetString("TimestampStatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Весь кадр в рамке.
        /// </summary>
        public static string UniformRatioRadioButtonText {
            get {
                return ResourceManager.GetString("UniformRatioRadioButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя.
        /// </summary>
        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В реальном времени.
        /// </summary>
        public static string WatchString {
            get {
                return ResourceManager.GetString("WatchString", resourceCulture);
            }
        }
    }
}
