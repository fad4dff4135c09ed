using System.Globalization;

namespace Localization
{
    /// <summary>
    /// Looks up the localized strings that the generated Localization.Strings classes ask for,
    /// through its LocalizationProvider; a key that has no text comes back as it is.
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

        /// <summary>
        /// Where the text of the current language comes from; it answers null for a key that it
        /// does not hold. The program ships no language data, so the default one holds no text.
        /// </summary>
        public ILocalizationManager LocalizationProvider { get; set; } = new NoLanguageData();

        /// <summary>The text of the key in the current language, or the key itself where there is none.</summary>
        public string Translate(string key)
        {
            return LocalizationProvider.Translate(key) ?? key;
        }

        private class NoLanguageData : ILocalizationManager
        {
            public string Translate(string key)
            {
                return null;
            }
        }
    }
}
