// Stand-in for the browser plug-in runtime's navigation Page (System.Windows.Controls.Page of
// System.Windows.Controls.Navigation): WPF's Page, which holds that name, lacks its
// OnNavigatedTo and OnNavigatedFrom. They are called when the frame that shows this page
// navigates to it and away from it.
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class NavigationPage : Page
    {
        private object _navigator;

        public NavigationPage()
        {
            if (Application.Current != null)
                Application.Current.Navigated += ApplicationNavigated;
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        private void ApplicationNavigated(object sender, NavigationEventArgs e)
        {
            if (e.Content == this)
            {
                _navigator = e.Navigator;
                OnNavigatedTo(e);
            }
            else if (_navigator != null && e.Navigator == _navigator)
            {
                _navigator = null;
                Application.Current.Navigated -= ApplicationNavigated;
                OnNavigatedFrom(e);
            }
        }
    }
}
