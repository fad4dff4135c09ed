using System.Windows;

namespace GUISDK.Styles
{
    /// <summary>Window options of the client's style, set on a window as attached properties.</summary>
    public static class WindowStyleDependencyObject
    {
        /// <summary>False keeps the window from being minimised: it comes back to its normal state at once.</summary>
        public static readonly DependencyProperty MinimizeEnabledProperty = DependencyProperty.RegisterAttached("MinimizeEnabled",
            typeof(bool), typeof(WindowStyleDependencyObject), new PropertyMetadata(true, OnMinimizeEnabledChanged));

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
