using System;
using System.Globalization;
using System.Linq;
using Dalledor.Localization;
using Recar2.Core;

namespace Recar2.Protection
{
    /// <summary>
    /// Исключение, возникающее при ошибках связанных с доступом к аппаратному ключу защиты.
    /// </summary>
    public class ProtectionException : Exception, IDisplayedException
    {
        /// <summary>
        /// Служит для временной локализации сообщений контроллера апп. ключа.
        /// В текущий момент локализация сделана не через ресурсы Локали поскольку
        /// потребовалось бы подправить API del-файла. 
        /// </summary>
        private static readonly ILocale InvariantLocale;

        /// <summary>
        /// Получить код ошибки.
        /// </summary>
        public ProtectionErrorCode ErrorCode { get; }

        /// <summary>
        /// Получить текст, который можно отображать в пользовательском интерфейсе.
        /// </summary>
        public string DisplayMessage { get; }

        /// <summary>
        /// Возвращает или задает признак отображения сообщения в пользовательском интерфейсе.
        /// </summary>
        public Boolean IsSilent { get; set; }

        /// <summary>
        /// Инициализирует статические поля класса.
        /// </summary>
        static ProtectionException()
        {
            // Locales of this assembly are loaded once, before the first exception builds its
            // message. The invariant-culture locale is preferred, then the first known one, and
            // null if none were loaded.
            Locales.LoadFromAssembly(typeof(ProtectionException).Assembly);
            InvariantLocale = Locales.Known.FirstOrDefault(locale => locale.Culture.Equals(CultureInfo.InvariantCulture)) ?? Locales.Known.FirstOrDefault();
        }

        /// <summary>
        /// Создает исключение с указанием кода ошибки и внутреннего исключения.
        /// </summary>
        public ProtectionException(ProtectionErrorCode errorCode, Exception innerException, params object[] args)
            : base(string.Format(Enums.GetLocalizeString(errorCode, InvariantLocale), args), innerException)
        {
            // Message uses InvariantLocale while DisplayMessage uses Locale.Current, both filled
            // from the same args. A localized text with more placeholders than args makes
            // string.Format throw inside the constructor.
            ErrorCode = errorCode;
            DisplayMessage = string.Format(Enums.GetLocalizeString(ErrorCode, Locale.Current), args);
        }

        /// <summary>
        /// Создает исключение с указанием кода ошибки.
        /// </summary>
        public ProtectionException(ProtectionErrorCode errorCode, params object[] args)
            : base(string.Format(Enums.GetLocalizeString(errorCode, InvariantLocale), args))
        {
            ErrorCode = errorCode;
            DisplayMessage = string.Format(Enums.GetLocalizeString(ErrorCode, Locale.Current), args);
        }

        /// <summary>
        /// Создает исключение с указанием кода ошибки.
        /// </summary>
        public ProtectionException(ProtectionErrorCode errorCode, Exception innerException)
            : base(Enums.GetLocalizeString(errorCode, InvariantLocale), innerException)
        {
            ErrorCode = errorCode;
            // No formatting is applied here, so braces in the localized text are shown literally.
            DisplayMessage = Enums.GetLocalizeString(ErrorCode, Locale.Current);
        }
    }
}
