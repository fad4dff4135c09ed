/*
 * Turns a layout type into an icon geometry for WPF bindings by looking up a path template under
 * the text returned by GetDescription for that layout value; conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Gardalor.Config;
using GUISDK.Helpers;
using GUISDK.Themes;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Конвертер типа раскладки в иконку
    /// </summary>
    internal class GridTypeToPathIconConverter : IValueConverter
    {
        /// <summary>
        /// Конвертирует тип раскладки в иконку
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A failure here, such as a value that is not a GridTypes or a failed template lookup,
            // goes to ProcessException, and the binding then receives an empty PathGeometry rather
            // than an exception.
            try
            {
                var pathGeometry =
                    PathIconDictionary.GetTemplateByName(((GridTypes)value).GetDescription());
                return pathGeometry;
            }
            catch (Exception exception)
            {
                exception.ProcessException("Error occurred while trying to convert secMap to Icon");
            }

            return new PathGeometry();
        }

        /// <summary>
        /// Conversion is not supported
        /// </summary>
        /// <exception cref="NotImplementedException">Not implemented</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
