namespace PlateRecognition.Client.Common
{
    public enum DetectionQuality
    {
        Minimum,
        Low,
        Medium,
        High,
        Maximum,
    }

    public class EnumConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => value;
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => value;
    }
}
