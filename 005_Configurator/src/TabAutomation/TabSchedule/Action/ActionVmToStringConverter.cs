/*
 * Multi-value converter that joins two bound strings into one display label.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Configurator.TabAutomation.TabSchedule.Action
{
    internal class ActionVmToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Reads values[0] and values[1] as strings and ignores any further elements. For example,
        /// "Alarm" and "Zone 1" give "Alarm [Zone 1]", while a null or empty second value gives
        /// just "Alarm".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            if(values.Length < 2)
                throw new ArgumentException($"The length of the array {nameof(values)} must be 2.");

            var beforeValue = (string)values[0];
            var afterValue = (string)values[1];

            if (!string.IsNullOrEmpty(afterValue))
            {
                return $"{beforeValue} [{afterValue}]";
            }

            return $"{beforeValue}";
        }

        /// <summary>
        /// Always throws, so bindings that use this converter must be one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
