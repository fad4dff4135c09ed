using System.Globalization;

namespace Localization
{
    /// <summary>
    /// Looks up the localized strings that the generated Localization.Strings classes ask for. The
    /// language data is not part of this program, so a key comes back as it is.
    /// </summary>
    public class LocalizationManager : ILocalizationManager
    {
        private static readonly LocalizationManager _instance = new LocalizationManager();

        private LocalizationManager()
        {
            CurrentLanguage = CultureInfo.CurrentUICulture;
        }

        public static LocalizationManager Instance
        {
            get { return _instance; }
        }

        /// <summary>The language that the strings are shown in.</summary>
        public CultureInfo CurrentLanguage { get; set; }

        public string Translate(string key)
        {
            return key;
        }
    }
}
