/*
 * Converts between the SmtpAuthorizationType bound to the view and the IsChecked state of one
 * radio button, where the converter parameter is the type that button represents, so a group of
 * buttons shares a single property.
 */
using System;
using System.Windows.Data;
using Configurator.Monitoring;

namespace Configurator.TabServers.Monitoring
{
	public class SmtpAuthorizationTypeToCheckedConverter : IValueConverter //преобразует SmtpAuthorizationType в bool значение присваемое свойству IsChecked RadioButton-a
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var smtpAuthorizationType = (SmtpAuthorizationType) value;
			if (((SmtpAuthorizationType) parameter).Equals(smtpAuthorizationType))
			{
				//это что бы показать каждый раз radioButton в виде checked
				//иначе при запросе из окна параметров сразу после запроса показываться будет unchecked
				//из-за того что после вызова следующего метода ConvertBack похоже вызывается Convert.
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only a button that becomes checked writes its type back; an unchecked one returns
		/// Binding.DoNothing so it cannot overwrite the newly selected value.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool && (bool) value)
				return (SmtpAuthorizationType)parameter;
			return Binding.DoNothing;
		}
	}
}
