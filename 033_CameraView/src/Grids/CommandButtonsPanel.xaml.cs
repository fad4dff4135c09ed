/*
 * Toolbar holding one GridButton per default grid type, a settings button, a log-out link and a
 * clock. Grid selections are relayed unchanged as the panel's GridSelected, and a settings click
 * raises SettingsClicked. The constructor starts a 300 ms timer for the clock, while the grid
 * buttons are built only when the control raises Loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Threading;

namespace CameraView.Grids
{
    public partial class CommandButtonsPanel : UserControl
    {
        private void LoadGridButtons()
        {
            //создать кнопки для всех типов раскладки
            List<GridTypes> gridTypesAllowedByDefault = GridTypesHelper.GridTypesAllowedByDefault;

            foreach (GridTypes gridType in gridTypesAllowedByDefault)
            {
                var gridButton = new GridButton { GridType = gridType };
                GridButtons.Children.Add(gridButton);
                // The panel subscribes to each button so that listeners attach only to the panel,
                // not to every button.
                gridButton.GridSelected += GridButton_GridSelected;
            }
        }

        public event GridSelectedEventHandler GridSelected;

        private void GridButton_GridSelected(object sender, GridSelectedEventAgrs args)
        {
            if (GridSelected != null)
            {
                GridSelected(this, args);
            }
        }


        private void LogOutButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Keeps the current lang query value, so "?lang=en" gives "index.html?lang=en",
            // resolved against the current page.
            string url = "";
            if (HtmlPage.Document.QueryString.ContainsKey("lang"))
            {
                url = "?lang=" + HtmlPage.Document.QueryString["lang"];
            }

            Uri newUri = new Uri("index.html" + url, UriKind.Relative);


            // Navigation failures are ignored and the user stays on the page.
            try
            {
                HtmlPage.Window.Navigate(newUri);
            }
            catch (Exception)
            {
            }
        }

        public event EventHandler SettingsClicked; 

        private void SettingsButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SettingsClicked != null)
            {
                SettingsClicked(this, new EventArgs());
            }
        }

        public CommandButtonsPanel()
        {
            InitializeComponent();
            StartTimer();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadGridButtons();
        }
        private void StartTimer()
        {
            DispatcherTimer MyTimer = new DispatcherTimer();
            // Ticking every 300 ms makes the shown seconds lag the real clock by at most about a
            // third of a second.
            MyTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            MyTimer.Tick += new EventHandler(DigitalClockUpdate_Tick);
            MyTimer.Start();
        }

        public void DigitalClockUpdate_Tick(object o, EventArgs sender)
        {
            // "H:mm:ss" is a 24-hour clock with no leading zero on the hour, for example 9:05:07.
            TbTime.Text = DateTime.Now.ToString("H:mm:ss");
        }
    }
}
