/*
 * Turns a bound list into true when the converter parameter is not among its items, and also when
 * the bound value is not an IList at all; converting back returns the parameter unchanged.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace Configurator.MainMenu
{
    internal class CollectionHasItemToBoolInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList list)
            {
                return !list.Contains(parameter);
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter;
        }
    }
}
