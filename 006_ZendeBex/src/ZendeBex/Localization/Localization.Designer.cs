namespace ZendeBex.Localization {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурса ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Localization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Localization() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZendeBex.Localization.Localization", typeof(Localization).Assembly);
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
        ///   Ищет локализованную строку, похожую на Обновление &quot;ГОРИЗОНТ: Клиент&quot;.
        /// </summary>
        public static string ClientUpdateName {
            get {
                return ResourceManager.GetString("ClientUpdateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновление невозможно. ПРИЧИНА: Программа &quot;ГОРИЗОНТ: Клиент&quot; запущена под другим пользователем..
        /// </summary>
        public static string CallevelGorizontIsRuningUnderUser {
            get {
                return ResourceManager.GetString("CallevelGorizontIsRuningUnderUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После завершения обновления ВНИМАНИЕ! Старая версия не будет работать для работы пользователи должны будут обновиться на новую версию!.
        /// </summary>
        public static string OldVersionUpdateWarning {
            get {
                return ResourceManager.GetString("OldVersionUpdateWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ! Версия на сервере новее, чем может обработать текущее обновление. Необходимо сменить метод обновления. Либо скачать и установить дистрибутив репликации ({0}) с сервера.
        /// </summary>
        public static string OldVersionUpdateWarningFormatString {
            get {
                return ResourceManager.GetString("OldVersionUpdateWarningFormatString", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить и обновиться.
        /// </summary>
        public static string SaveUpdateButtonText {
            get {
                return ResourceManager.GetString("SaveUpdateButtonText", resourceCulture);
            }
        }
    }
}
