/*
 * Offers a language picker with English and Russian entries. It preselects the entry whose short
 * code begins the current UI culture's English name, and raises LanguageChanged when the user
 * replaces one entry with another. A listener can then call SwitchToSelectedLanguage, which
 * reloads index.html with a lang query parameter, or read the chosen code through
 * GetShortLanguage.
 */
namespace CameraView.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Threading;

    public partial class ChangeLanguage
    {
        #region Properties

        private readonly ObservableCollection<Language> _languages = new ObservableCollection<Language>();

        #endregion

        /// <summary>
        /// Событие смены языка
        /// </summary>
        public event EventHandler LanguageChanged;

        #region Constructors

        public ChangeLanguage()
        {
            InitializeComponent();
            _languages.Add(new Language("en", "English"));
            _languages.Add(new Language("ru", "Русский"));
            LayoutRoot.DataContext = _languages;
             
            foreach (var language in _languages)
            {

                // The lowercased English culture name is compared against the short code. For
                // example, "russian (russia)" starts with "ru", so the Russian entry is selected.
                if (Thread.CurrentThread.CurrentUICulture.EnglishName.ToLower().StartsWith(language.ShortName))
                {
                    CbLanguages.SelectedItem = language;
                }       
            }

            // When no entry matches, as with a German culture, the first entry (English) is
            // selected.
            if (CbLanguages.SelectedItem == null)
            {
                CbLanguages.SelectedIndex = 0;
            }


        }

        #endregion

        #region Handlers

        private void CbLanguages_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipping changes with no removed item ignores the first selection made in the
            // constructor, so LanguageChanged fires only when one entry replaces another.
            if (e.RemovedItems.Count == 0)
                return;
            if (!(CbLanguages.SelectedItem is Language))
                return;
            if (LanguageChanged != null)
            {
                LanguageChanged(this, new EventArgs());
            }
        }

        #endregion

        public void SwitchToSelectedLanguage()
        {
            var lang = CbLanguages.SelectedItem as Language;
            if (lang == null)
                return;
            string shortName = lang.ShortName;
            // Navigating the browser window reloads the hosting page with the chosen code as the
            // query value, e.g. index.html?lang=ru.
            HtmlPage.Window.Navigate(new Uri("index.html?lang=" + shortName, UriKind.Relative));
        }

        public string GetShortLanguage()
        {
            var lang = CbLanguages.SelectedItem as Language;
            // An empty string, not null, is returned when nothing is selected.
            if (lang == null)
                return "";
            string shortName = lang.ShortName;
            return shortName;
        }
    }

    public class Language
    {
        #region Properties

        public string FullName { get; set; }
        public string ShortName { get; set; }
        public string IconUri { get; set; }

        #endregion

        #region Constructors

        public Language(string shortName, string fullName)
        {
            ShortName = shortName;
            FullName = fullName;
            // The icon path is built from the short code, so "en" gives
            // /CameraView;component/Images/Flags/en.png.
            IconUri = @"/CameraView;component/Images/Flags/" + ShortName + ".png";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returning FullName makes the entry display as "English" or "Русский" wherever it is
        /// shown as text.
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }

        #endregion
    }
}
