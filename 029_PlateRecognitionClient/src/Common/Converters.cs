/*
 * Value converters for WPF bindings. Two of them map a boolean to one of two image URIs. The third
 * maps a numeric detection-quality value to a DetectionQuality band and passes that band through
 * an EnumConverter. None of the image converters support converting back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlateRecognition.Client.Common
{
    public class BooleanToImageConverter : System.Windows.Data.IValueConverter
    {
        const string ArrowSelect= "pack://application:,,,/PlateRecognition.Client;component/Common/Images/arrow_select.png";
        const string ArrowNoSelect = "pack://application:,,,/PlateRecognition.Client;component/Common/Images/arrow_no_select.png";
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so null or a non-bool throws.
            if (!(bool)value)
            {
                return new Uri(ArrowNoSelect);
            }
            return new Uri(ArrowSelect);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IsCheckedToImageConverter : System.Windows.Data.IValueConverter
    {
        const string Play = "pack://application:,,,/PlateRecognition.Client;component/Common/Images/play.png";
        const string Pause = "pack://application:,,,/PlateRecognition.Client;component/Common/Images/pause.png";
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecked shows the pause image and checked shows the play image.
            if (!(bool)value)
            {
                return new Uri(Pause);
            }
            return new Uri(Play);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class QualityConverter : System.Windows.Data.IValueConverter
    {
        private EnumConverter _internalConverter = new EnumConverter();

        /// <summary>
        /// Bands are inclusive upper bounds: 0–5 Minimum, 6–10 Low, 11–25 Medium, 26–50 High, above
        /// 50 Maximum. For example, 30 gives High.
        /// </summary>
        public static DetectionQuality GetQuality(uint value)
        {
            switch (value)
            {
                case uint q when (q <= 5):   return DetectionQuality.Minimum;
                case uint q when (q <= 10):  return DetectionQuality.Low;
                case uint q when (q <= 25):  return DetectionQuality.Medium;
                case uint q when (q <= 50):  return DetectionQuality.High;
                default:                     return DetectionQuality.Maximum;
            }
        }

        /// <summary>
        /// Each band maps back to its upper bound, and Maximum maps to 80, so 30 → High → 50 does
        /// not round-trip exactly.
        /// </summary>
        public static uint GetValue(DetectionQuality q)
        {
            switch (q)
            {
                case DetectionQuality.Minimum:  return 5;
                case DetectionQuality.Low:      return 10;
                case DetectionQuality.Medium:   return 25;
                case DetectionQuality.High:     return 50;
                case DetectionQuality.Maximum:  return 80;
                default: throw new ArgumentException("Unsupported Detection Quality: " + q.ToString());
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed uint. An int or any other type throws when unboxed.
            DetectionQuality quality = GetQuality((uint)value);
            return _internalConverter.Convert(quality, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Whatever EnumConverter returns is cast to DetectionQuality and turned back into a
            // number through GetValue.
            return GetValue((DetectionQuality)_internalConverter.ConvertBack(value, targetType, parameter, culture));
        }
    }
}
