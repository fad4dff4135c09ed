using System.Windows;
using System.Windows.Markup;

namespace Configurator.Common
{
    /// <summary>
    /// Joins a view whose class carries the code that the markup compiler made from its XAML (the named fields and
    /// IComponentConnector.Connect) to that XAML, which has no x:Class (the compiler would declare the class a second
    /// time): after the view is loaded, each connection id gets the element of its name.
    /// </summary>
    internal static class CarriedViewConnections
    {
        /// <param name="namesById">The element names in the order of the connection ids, the first for id 1.</param>
        public static void Connect(FrameworkElement view, params string[] namesById)
        {
            var connector = (IComponentConnector)view;
            for (var i = 0; i < namesById.Length; i++)
            {
                var element = view.FindName(namesById[i]);
                if (element != null)
                    connector.Connect(i + 1, element);
            }
        }
    }
}
