/*
 * Maps an ErrorState to a Visibility so that an error element is shown only while there is an
 * error. A null value or ErrorState.None collapses it, and any other state makes it visible.
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Configurator.TabPermissions.Masters
{
    class ErrorStateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return (ErrorState) value == ErrorState.None ? Visibility.Collapsed : Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
