/*
 * Hosts a navigation page that stores its NavigationService in ApplicationState when loaded. It
 * starts navigation to the login page whenever ApplicationState.LtvGorizont is null, both on load
 * and when navigating away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CameraView.Views
{
    public partial class MultyView : NavigationPage
    {
        #region Constructors

        public MultyView()
        {
            InitializeComponent();
        }

        #endregion

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (ApplicationState.LtvGorizont == null)
            {
                var uri = new Uri("/src/Views/Login.xaml", UriKind.Relative);
                NavigationService.Navigate(uri);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishing the service through ApplicationState lets it be used outside this page.
            ApplicationState.NavigationService = NavigationService;

            if (ApplicationState.LtvGorizont == null)
            {
                var uri = new Uri("/src/Views/Login.xaml", UriKind.Relative);
                NavigationService.Navigate(uri);
            }
        }
    }
}
