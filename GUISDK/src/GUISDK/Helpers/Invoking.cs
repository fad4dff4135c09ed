using System;
using System.Windows;
using System.Windows.Threading;

namespace GUISDK.Helpers
{
    /// <summary>Runs code on the application's UI thread.</summary>
    public static class Invoking
    {
        /// <summary>Runs the action at once when called on the UI thread, else on it, waiting for it.</summary>
        public static void InvokeIfRequired(Action action)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        /// <summary>Runs the action at once when called on the UI thread, else on it later, without waiting.</summary>
        public static void BeginInvokeIfRequired(Action action)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action);
        }

        private static Dispatcher UiDispatcher
        {
            get { return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher; }
        }
    }
}
