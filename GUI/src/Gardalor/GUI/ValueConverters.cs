using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Gardalor.GUI
{
    /// <summary>True shows the element, false collapses it (the older editors' tree icons).</summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }

    /// <summary>A value shows the element, null collapses it.</summary>
    public class NullCheckToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>Paints with the first brush when the value is true, with the second otherwise.</summary>
    public class BoolToBrushConverter : IValueConverter
    {
        private readonly Brush _trueBrush;
        private readonly Brush _falseBrush;

        public BoolToBrushConverter(Brush trueBrush, Brush falseBrush)
        {
            _trueBrush = trueBrush;
            _falseBrush = falseBrush;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? _trueBrush : _falseBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
