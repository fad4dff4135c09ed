/*
 * WPF binding converter that negates a bool in both directions, so a control can bind to the
 * opposite of a flag.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FaceRecognition.Client
{
    public class InverseBooleanConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes without a check: a null value throws NullReferenceException and a non-bool
            // throws InvalidCastException.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion
    }
}
