/*
 * Binds a radio button to an SmtpAuthorizationType: the button is checked when the bound value
 * equals the ConverterParameter, and checking it writes that parameter back.
 */
using System;
using System.Windows.Data;

namespace Configurator.Monitoring
{
    public class SmtpAuthorizationTypeToCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var authorizationType = (SmtpAuthorizationType)value;
            if (((SmtpAuthorizationType)parameter).Equals(authorizationType))
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning Binding.DoNothing stops an unchecking button from resetting the source
            // value.
            if (value is bool && (bool)value)
            {
                return (SmtpAuthorizationType)parameter;
            }
            return Binding.DoNothing;
        }
    }
}
