namespace Recar2.Core.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврати кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Recar2.Core.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;default&gt;.
        /// </summary>
        internal static string ALG_CONFIG_DEFAULT_NAME {
            get {
                return ResourceManager.GetString("ALG_CONFIG_DEFAULT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        internal static string MSG_ERROR {
            get {
                return ResourceManager.GetString("MSG_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует видеоисточник.
        /// </summary>
        internal static string MSG_NO_VIDEO {
            get {
                return ResourceManager.GetString("MSG_NO_VIDEO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных не готов.
        /// </summary>
        internal static string MSG_NOT_READY {
            get {
                return ResourceManager.GetString("MSG_NOT_READY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка источника видеоданных.
        /// </summary>
        internal static string MSG_VIDEO_FAILED {
            get {
                return ResourceManager.GetString("MSG_VIDEO_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных из файла.
        /// </summary>
        internal static string VIDEOSRC_AVI_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_AVI_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл.
        /// </summary>
        internal static string VIDEOSRC_AVI_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_AVI_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных от видеокамер, подключенных через модуль видеозахвата DX9.
        /// </summary>
        internal static string VIDEOSRC_DX_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_DX_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectX.
        /// </summary>
        internal static string VIDEOSRC_DX_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_DX_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных, использующий внешние IP-камеры.
        /// </summary>
        internal static string VIDEOSRC_IPCAM_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_IPCAM_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP-камера.
        /// </summary>
        internal static string VIDEOSRC_IPCAM_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_IPCAM_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных, использующий внешние камеры (live).
        /// </summary>
        internal static string VIDEOSRC_LIVE_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_LIVE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Камера.
        /// </summary>
        internal static string VIDEOSRC_LIVE_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_LIVE_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных, не использующий видеоданные.
        /// </summary>
        internal static string VIDEOSRC_NULL_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_NULL_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет изображения.
        /// </summary>
        internal static string VIDEOSRC_NULL_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_NULL_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных, использующий камеры UK (SDU).
        /// </summary>
        internal static string VIDEOSRC_SDUCAM_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_SDUCAM_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Камера SDU.
        /// </summary>
        internal static string VIDEOSRC_SDUCAM_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_SDUCAM_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных, использующий внешние камеры (Smart).
        /// </summary>
        internal static string VIDEOSRC_SMARTCAM_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_SMARTCAM_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Камера.
        /// </summary>
        internal static string VIDEOSRC_SMARTCAM_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_SMARTCAM_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник видеоданных, использующий внешние USB-камеры.
        /// </summary>
        internal static string VIDEOSRC_USB_DESC {
            get {
                return ResourceManager.GetString("VIDEOSRC_USB_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на USB-камера.
        /// </summary>
        internal static string VIDEOSRC_USB_NAME {
            get {
                return ResourceManager.GetString("VIDEOSRC_USB_NAME", resourceCulture);
            }
        }
    }
}
