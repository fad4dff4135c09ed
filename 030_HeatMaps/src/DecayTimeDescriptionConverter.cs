/*
 * Turns a HeatMapDecayTime value into its localized text for display bindings; any other value
 * gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using HeatMaps.Logic;
using GUISDK.Helpers;

public class DecayTimeDescriptionConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is HeatMapDecayTime)
        {
            return ((HeatMapDecayTime)value).GetLocalizedDescription();
        }
        return null;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
