/*
 * The login page. It sets the thread culture from the lang query parameter and works out the
 * server host and port from the page address. It then sends the user name and an MD5 hash of the
 * password to a new CallevelGorizontManager stored in ApplicationState. The manager's
 * ConfigLoadedEvent decides the outcome: a connection error, a wrong login, or navigation to
 * MultiView with the login remembered in Settings. When the query string carries login and
 * password_hash, Page_Loaded logs in at once. In Chrome on a Mac, the two text boxes get KeyDown
 * handlers that insert typed characters by hand.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Browser;
using System.Text;
using CameraView.Controls;
using SolveTro;

namespace CameraView.Views
{
    public partial class Login
    {
        /// <summary>
        /// Updated by the two manual key handlers and cleared when a Shift key is released.
        /// </summary>
        private bool _isShiftDown;

        public Login()
        {
            // The culture is set before InitializeComponent so the page is built under the chosen
            // culture.
            LoadCulture();
            InitializeComponent();

            string platform = Environment.OSVersion.Platform.ToString();
            string browser = HtmlPage.BrowserInformation.ProductName;
            // The manual key handlers are attached only on a Mac platform in Chrome; in all other
            // cases the boxes handle keys themselves.
            if (platform.ToLower().Contains("mac") && browser.ToLower().Contains("chrome"))
            {
                TbUsername.KeyDown += tbUserName_KeyDown;
                TbPassword.KeyDown += TbPassword_KeyDown;
            }
        }

        private void LoadCulture()
        {
            CultureInfo culture;
            if (HtmlPage.Document.QueryString.ContainsKey("lang"))
            {
                string lng = HtmlPage.Document.QueryString["lang"];

                // Any lang value other than ru falls back to en. With no lang parameter at all,
                // the culture is ru-RU.
                if (lng != "ru")
                    lng = "en";

                culture = new CultureInfo(lng);
            }
            else
                culture = new CultureInfo("ru-RU");

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Overrides the chosen culture's short date pattern with day, month and four-digit
            // year.
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "dd MMMMM yyyy";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LiLoadingIndicator.Visibility = Visibility.Visible;
            DoLogin();
        }

        /// <summary>
        /// The defaults mean "not supplied". An empty login falls back to TbUsername, and a
        /// single-space hash falls back to hashing TbPassword.
        /// </summary>
        private void DoLogin(string login = "", string passwordHash = " ")
        {
            //Order of checking as the following:
            //a) get host and port via page uri

            string host = HtmlPage.Document.DocumentUri.Host;
            // A server parameter replaces the page host but not the page port.
            if (HtmlPage.Document.QueryString.ContainsKey("server"))
                host = HtmlPage.Document.QueryString["server"];
            string port = HtmlPage.Document.DocumentUri.Port.ToString(CultureInfo.InvariantCulture);
            // With no host, or a page opened from a file, the request goes to localhost on port
            // 8080.
            if ((host.Length == 0) || host.StartsWith("file", StringComparison.Ordinal))
            {
                host = "localhost";
                port = "8080";
            }
            else
            {
                //if url is different from "http://host:port/web/..." (e.g. sharepoint's url "http://host:port/Lists/...")
                if (!HtmlPage.Document.DocumentUri.AbsolutePath.ToLower(CultureInfo.InvariantCulture).Contains("/web/"))
                    port = "8080";
            }

            var mgr = new CallevelGorizontManager();
            // Stored before the request so other pages reach the same manager through
            // ApplicationState.
            ApplicationState.LtvGorizont = mgr;
            // Subscribed before GetConfigAsync starts, so the result event has a handler when it
            // is raised.
            mgr.ConfigLoadedEvent += mgr_ConfigLoadedEvent;

            string passHash = string.Empty;
            // An empty password sends an empty hash, not the hash of an empty string.
            if (TbPassword.Password.Length > 0)
                passHash = Md5Hash(TbPassword.Password);
            mgr.GetConfigAsync(host, port, login.Length > 0 ? login : TbUsername.Text, passwordHash != " " ? passwordHash : passHash);
        }

        private void mgr_ConfigLoadedEvent(object sender, ConfigLoadedEventArgs args)
        {
            // Every control change in this handler goes through the Dispatcher, so it runs on the
            // UI thread.
            Dispatcher.BeginInvoke(() => LiLoadingIndicator.Visibility = Visibility.Collapsed);

            if (args.Result == ConfigLoadedEventArgs.StatusResult.Fail)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    TbConnectionError.Visibility = Visibility.Visible;
                    TbIncorrectLogin.Visibility = Visibility.Collapsed;
                });
            }
            else if (args.Result == ConfigLoadedEventArgs.StatusResult.IncorrectLogin)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    TbConnectionError.Visibility = Visibility.Collapsed;
                    TbIncorrectLogin.Visibility = Visibility.Visible;
                });
            }
            else
            {
                // Any result other than Fail or IncorrectLogin counts as success.
                var uri = new Uri("/src/Views/MultiView.xaml", UriKind.Relative);
                Dispatcher.BeginInvoke(() =>
                {
                    if (ApplicationState.Settings != null)
                    {
                        // Remembered so that Page_Loaded fills in the user name next time.
                        ApplicationState.Settings["login"] = TbUsername.Text;
                    }
                    NavigationService.Navigate(uri);
                });
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if ((ApplicationState.Settings != null) && (ApplicationState.Settings.Contains("login")))
            {
                TbUsername.Text = ApplicationState.Settings["login"].ToString();
            }

            // Both parameters must be present. The hash is passed on as given, without going
            // through Md5Hash.
            if (HtmlPage.Document.QueryString.ContainsKey("login") && HtmlPage.Document.QueryString.ContainsKey("password_hash"))
            {
                var login = HtmlPage.Document.QueryString["login"];
                var passwordHash = HtmlPage.Document.QueryString["password_hash"];
                DoLogin(login, passwordHash);
            }
            else
            {
                // The plug-in takes browser focus first so the password box can then receive
                // keyboard focus.
                HtmlPage.Plugin.Focus();
                TbPassword.UpdateLayout();
                TbPassword.Focus();
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string with McMD5 and returns its FingerPrint.
        /// </summary>
        public static string Md5Hash(string str)
        {
            var md5 = new McMD5
                          {
                              ValueAsByte = Encoding.UTF8.GetBytes(str)
                          };
            return md5.FingerPrint;
        }

        private void ChangeLanguage_OnLanguageChanged(object sender, EventArgs e)
        {
            ClChangeLanguage.SwitchToSelectedLanguage();
        }

        private void LayoutRoot_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                _isShiftDown = false;
        }

        private void tbUserName_KeyDown(object sender, KeyEventArgs e)
        {
            // Recomputed from Keyboard.Modifiers on every key, so Shift pressed together with
            // another modifier reads as not down.
            _isShiftDown = Keyboard.Modifiers == ModifierKeys.Shift ? true : false;

            //cursor pos
            int ss = TbUsername.SelectionStart;

            //selection length
            int sl = TbUsername.SelectionLength;

            // Pressing Shift alone only records its state.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _isShiftDown = true;
                return;
            }

            // Letter keys have one-character names; they stay upper case with Shift and are
            // lowered without it. Any other key is dropped while Shift is held.
            string key = e.Key.ToString();
            string cc = "";
            if (key.Length == 1)
            {
                if (_isShiftDown)
                    cc = key;
                else
                    cc = key.ToLower();
            }
            else if (_isShiftDown)
                return;

            // Digit keys are named D0 to D9, so for example D7 yields 7.
            if (key.Length == 2 && key.StartsWith("D"))
            {
                // D may appear on numbers after press the key on OsX platform
                cc = key.Substring(1);
            }

            // Keys that yield no character, such as Tab or the arrows, are left to the text box.
            if (cc.Length == 0)
                return;

            // Marked handled so the text box does not insert the character a second time.
            e.Handled = true;

            StringBuilder sb = new StringBuilder(TbUsername.Text);
            // The typed character replaces the selection at the caret. For example, with text abc,
            // caret at 1, selection length 1 and key X without Shift, the text becomes axc and the
            // caret moves to 2.
            sb.Remove(ss, sl);
            sb.Insert(ss, cc);
            TbUsername.Text = sb.ToString();
            TbUsername.SelectionStart = ss + 1;
        }

        private void TbPassword_KeyDown(object sender, KeyEventArgs e)
        {
            _isShiftDown = Keyboard.Modifiers == ModifierKeys.Shift ? true : false;

            string key = e.Key.ToString();
            string cc = "";
            if (key.Length == 1)
            {
                if (_isShiftDown)
                    cc = key;
                else
                    cc = key.ToLower();
            }
            else if (_isShiftDown)
                return;

            if (key.Length == 2 && key.StartsWith("D"))
            {
                cc = key.Substring(1);
            }

            if (cc.Length == 0)
                return;

            // The character is always appended at the end, whatever the caret or selection, and
            // then the whole password is selected.
            TbPassword.Password = TbPassword.Password + cc;
            TbPassword.SelectAll();

            e.Handled = true;
        }
    }
}
