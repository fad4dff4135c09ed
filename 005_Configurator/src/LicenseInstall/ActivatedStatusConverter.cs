/*
 * WPF value converter that turns a key's activated flag into one of two localized status texts for
 * display; only the forward direction produces a status text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Localization.Strings.Configurator;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Конвертер, преобразующий признак активированности ключа в текст статуса.
    /// </summary>
    internal class ActivatedStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed bool: true gives the activated text, false the
            // not-activated one, and a null or non-bool value makes the unboxing cast throw.
            return (bool)value ? LicenseInstallWindow.KeyActivated : LicenseInstallWindow.KeyNotActivated;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
