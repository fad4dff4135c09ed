/*
 * Binding converters: a bool to Visibility and its inverse, a double to text with an "x" suffix,
 * and a ChannelDescription to a flag that is true only when archiving is both enabled and allowed.
 * The casts are direct, so a value of another type throws InvalidCastException.
 */
using SolveTro;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CameraView.MelneDor
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True gives Visible and false gives Collapsed, so a hidden element takes no layout
            // space.
            bool visible = (bool)value;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;
            // Only Visible maps back to true, so Collapsed gives false.
            return visibility == Visibility.Visible;
        }
    }

    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Invariant culture always gives a dot separator, so 1.5 becomes "1.5x".
            return ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture) + "x";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string svalue = (string)value;   
            // Parses the string exactly as passed, using the current culture.
            return double.Parse(svalue);
        }
    }

    public class EnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-ChannelDescription value gives false.
            ChannelDescription channelDescription = value as ChannelDescription;
            return channelDescription != null && channelDescription.IsArchivingEnabled && channelDescription.AllowedArchive;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object();
        }
    }
    
    public class InvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The mapping is reversed: true gives Collapsed and false gives Visible.
            bool visible = !(bool)value;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;
            // Any state other than Visible maps back to true.
            return visibility != Visibility.Visible;
        }
    }
}
