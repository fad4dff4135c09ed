/*
 * Builds the top command panel of the camera grid. When the control loads, it adds one GridButton
 * for each default grid type and re-raises each button's selection as its own GridSelected event.
 * A click on the settings button is passed on as SettingsClicked. Logging out sends the browser to
 * index.html and keeps any lang query value. A 300 ms DispatcherTimer, started in the constructor,
 * keeps the clock text current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CameraView.Grids
{
    public partial class CommandButtonsPanel : UserControl
    {

        /// <summary>
        /// Raised with this panel as sender and the chosen button's own arguments, whichever grid
        /// button was picked.
        /// </summary>
        public event GridSelectedEventHandler GridSelected;
        public event EventHandler SettingsClicked;

        public CommandButtonsPanel()
        {
            InitializeComponent();

            // The clock timer starts at construction, before Loaded, so the time shows even before
            // any grid buttons exist.
            StartTimer();
        }

        /// <summary>
        /// Only the Loaded handler calls this. Children is never cleared, so each further call
        /// would append another full set of buttons.
        /// </summary>
        private void LoadGridButtons()
        {
            List<GridTypes> gridTypes = GridTypesHelper.GridTypesAllowedByDefault;
            foreach (GridTypes gridType in gridTypes)
            {
                var button = new GridButton 
                {
                    GridType = gridType
                };
                GridButtons.Children.Add(button);
                button.GridSelected += GridButton_GridSelected;
            }
        }

        private void GridButton_GridSelected(object sender, GridSelectedEventAgrs args)
        {
            if (GridSelected != null)
                GridSelected(this, args);
        }

        private void LogOutButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lang = "";
            // Example: a page opened with ?lang=en navigates to "index.html?lang=en"; without that
            // key the target is plain "index.html".
            if (HtmlPage.Document.QueryString.ContainsKey("lang"))
                lang = "?lang=" + HtmlPage.Document.QueryString["lang"];
            var uri = new Uri("index.html" + lang, UriKind.Relative);
            try
            {
                HtmlPage.Window.Navigate(uri);
            }
            catch (Exception)
            {
            }
        }

        private void SettingsButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SettingsClicked != null)
                SettingsClicked(this, new EventArgs());
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadGridButtons();
        }

        private void StartTimer()
        {
            var digitalClockUpdate = new DispatcherTimer();
            // Ticking every 300 ms lets the seconds display follow each change within about a
            // third of a second.
            digitalClockUpdate.Interval = new TimeSpan(0, 0, 0, 0, 300);
            digitalClockUpdate.Tick += DigitalClockUpdate_Tick;
            digitalClockUpdate.Start();
        }

        public void DigitalClockUpdate_Tick(object o, EventArgs sender)
        {
            // "H:mm:ss" gives 24-hour time with no leading zero on the hour, e.g. 9:05:07 or
            // 21:05:07.
            TbTime.Text = DateTime.Now.ToString("H:mm:ss");
        }
    }
}
