// Stand-in for the browser plug-in toolkit's System.Windows.Controls.TimePicker, which WPF
// lacks: a text box that shows the time of day of Value and, when it loses the focus, puts a
// typed time (H:mm:ss) into Value on the same date. TimeUpDownStyle styles the toolkit's
// spinner, which this box does not have.
using System.Globalization;

namespace System.Windows.Controls
{
    public class TimePicker : TextBox
    {
        private const string Format = "H:mm:ss";

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(TimePicker),
                                        new PropertyMetadata(null, (d, e) => ((TimePicker)d).ShowValue()));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Style TimeUpDownStyle { get; set; }

        private void ShowValue()
        {
            Text = Value.HasValue ? Value.Value.ToString(Format, CultureInfo.InvariantCulture) : string.Empty;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            DateTime time;
            if (DateTime.TryParseExact(Text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                Value = (Value ?? DateTime.Now).Date + time.TimeOfDay;
            else
                ShowValue();
        }
    }
}
