using System.Windows;

namespace GUISDK.Styles
{
    /// <summary>Window options of the client's style, set on a window as attached properties.</summary>
    public static class WindowStyleDependencyObject
    {
        /// <summary>False keeps the window from being minimised: it comes back to its normal state at once.</summary>
        public static readonly DependencyProperty MinimizeEnabledProperty = DependencyProperty.RegisterAttached("MinimizeEnabled",
            typeof(bool), typeof(WindowStyleDependencyObject), new PropertyMetadata(true, OnMinimizeEnabledChanged));

        /// <summary>A window of a small title bar (a dialog): the bar's text is set smaller.</summary>
        public static readonly DependencyProperty IsSmallTitleProperty = DependencyProperty.RegisterAttached("IsSmallTitle",
            typeof(bool), typeof(WindowStyleDependencyObject), new PropertyMetadata(false));

        public static bool GetIsSmallTitle(DependencyObject window)
        {
            return (bool)window.GetValue(IsSmallTitleProperty);
        }

        public static void SetIsSmallTitle(DependencyObject window, bool value)
        {
            window.SetValue(IsSmallTitleProperty, value);
        }

        public static bool GetMinimizeEnabled(DependencyObject window)
        {
            return (bool)window.GetValue(MinimizeEnabledProperty);
        }

        public static void SetMinimizeEnabled(DependencyObject window, bool value)
        {
            window.SetValue(MinimizeEnabledProperty, value);
        }

        private static void OnMinimizeEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
                return;
            window.StateChanged -= KeepFromMinimising;
            if (!(bool)e.NewValue)
                window.StateChanged += KeepFromMinimising;
        }

        private static void KeepFromMinimising(object sender, System.EventArgs e)
        {
            var window = (Window)sender;
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
        }
    }
}
