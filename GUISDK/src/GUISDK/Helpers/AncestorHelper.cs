using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace GUISDK.Helpers
{
    /// <summary>Walks up the element tree, and finds the window the user works in.</summary>
    public static class AncestorHelper
    {
        /// <summary>The nearest element of type T at or above the given one, through visual and logical parents.</summary>
        public static T FindAncestor<T>(this DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                var found = current as T;
                if (found != null)
                    return found;
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>The nearest visual parent of type T, the element itself not included.</summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return child == null ? null : FindAncestor<T>(GetParent(child));
        }

        /// <summary>The application's active window, else its main window.</summary>
        public static Window FindActiveWindow()
        {
            var application = Application.Current;
            if (application == null)
                return null;
            return application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
        }

        private static DependencyObject GetParent(DependencyObject current)
        {
            if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
            {
                var parent = VisualTreeHelper.GetParent(current);
                if (parent != null)
                    return parent;
            }
            return LogicalTreeHelper.GetParent(current);
        }
    }
}
