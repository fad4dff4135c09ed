using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace GUISDK.Controls.DateSelector
{
    /// <summary>What a <see cref="DateSelector"/> offers to tick.</summary>
    public enum DateSelectorMode
    {
        /// <summary>Monday to Sunday.</summary>
        DaysOfWeek,
        /// <summary>January to December.</summary>
        Months,
        /// <summary>Days 1 to 31.</summary>
        DaysOfMonth
    }

    /// <summary>
    /// A row of check boxes for the days of the week, the months or the days of a month (in that order, from the
    /// first); <see cref="CheckedChangeCommand"/> is called when one is ticked or unticked.
    /// </summary>
    public class DateSelector : UserControl
    {
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode",
            typeof(DateSelectorMode), typeof(DateSelector), new PropertyMetadata(DateSelectorMode.DaysOfWeek, (d, e) => ((DateSelector)d).Fill()));

        private readonly WrapPanel _panel = new WrapPanel();

        public DateSelector()
        {
            Content = _panel;
            Fill();
        }

        public DateSelectorMode Mode
        {
            get { return (DateSelectorMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>The check boxes, from the first day or month.</summary>
        public List<CheckBox> ItemsSource { get; private set; }

        public RoutedEventHandler CheckedChangeCommand { get; set; }

        private void Fill()
        {
            var names = new List<string>();
            var format = CultureInfo.CurrentUICulture.DateTimeFormat;
            switch (Mode)
            {
                case DateSelectorMode.DaysOfWeek:
                    for (var day = 1; day <= 7; day++)
                        names.Add(format.GetAbbreviatedDayName((System.DayOfWeek)(day % 7)));
                    break;
                case DateSelectorMode.Months:
                    for (var month = 1; month <= 12; month++)
                        names.Add(format.GetAbbreviatedMonthName(month));
                    break;
                default:
                    for (var day = 1; day <= 31; day++)
                        names.Add(day.ToString(CultureInfo.InvariantCulture));
                    break;
            }

            _panel.Children.Clear();
            ItemsSource = new List<CheckBox>();
            foreach (var name in names)
            {
                var box = new CheckBox { Content = name, Margin = new Thickness(0, 0, 8, 4) };
                box.Checked += OnCheckedChanged;
                box.Unchecked += OnCheckedChanged;
                ItemsSource.Add(box);
                _panel.Children.Add(box);
            }
        }

        private void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            var handler = CheckedChangeCommand;
            if (handler != null)
                handler(sender, e);
        }
    }
}
