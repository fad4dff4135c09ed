/*
 * Binding converter that returns true for a count above zero and false otherwise. The value must
 * be a boxed int or the cast throws, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FaceRecognition.Client.FaceDatabase
{
    internal class CountToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value > 0)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
