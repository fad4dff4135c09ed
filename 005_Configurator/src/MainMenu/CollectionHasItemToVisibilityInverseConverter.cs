/*
 * Shows an element while the converter parameter is absent from a bound list and hides it, keeping
 * its layout space, when the list contains it. A value that is not an IList leaves it visible, and
 * converting back returns the parameter.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Configurator.MainMenu
{
    internal class CollectionHasItemToVisibilityInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList list)
            {
                return list.Contains(parameter) ? Visibility.Hidden : Visibility.Visible;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter;
        }
    }
}
