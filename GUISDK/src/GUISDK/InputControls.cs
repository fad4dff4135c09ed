using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GUISDK.Themes;

namespace GUISDK
{
    /// <summary>The client's tab control.</summary>
    public class TabControlEx : TabControl
    {
        public TabControlEx()
        {
            Background = StyleDictionary.WhiteBrush;
        }
    }

    /// <summary>A radio button drawn as a rounded pill.</summary>
    public class RoundedRadioButton : RadioButton
    {
    }

    /// <summary>A date and time picker: a date above, hours and minutes beside it; DateTimeLocal is the chosen moment.</summary>
    public class McDateTimeSelector : ContentControl
    {
        private readonly DatePicker _date = new DatePicker();
        private readonly TextBox _time = new TextBox { MinWidth = 50, Margin = new Thickness(4, 0, 0, 0) };

        public McDateTimeSelector()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_date);
            panel.Children.Add(_time);
            Content = panel;
            DateTimeLocal = DateTime.Now;
        }

        public DateTime DateTimeLocal
        {
            get
            {
                TimeSpan time;
                var date = _date.SelectedDate ?? DateTime.Today;
                return TimeSpan.TryParse(_time.Text, out time) ? date.Date + time : date.Date;
            }
            set
            {
                _date.SelectedDate = value.Date;
                _time.Text = value.ToString("HH:mm");
            }
        }
    }

    /// <summary>Two <see cref="McDateTimeSelector"/>s for the start and the end of an interval.</summary>
    public class McDateTimeIntervalSelector : ContentControl
    {
        private readonly McDateTimeSelector _from = new McDateTimeSelector();
        private readonly McDateTimeSelector _to = new McDateTimeSelector();

        public McDateTimeIntervalSelector()
        {
            var panel = new StackPanel();
            panel.Children.Add(_from);
            panel.Children.Add(_to);
            Content = panel;
            UpdateTime();
        }

        public DateTime From
        {
            get { return _from.DateTimeLocal; }
        }

        public DateTime To
        {
            get { return _to.DateTimeLocal; }
        }

        /// <summary>Sets the interval to the last day up to now.</summary>
        public void UpdateTime()
        {
            var now = DateTime.Now;
            _to.DateTimeLocal = now;
            _from.DateTimeLocal = now.AddDays(-1);
        }
    }

    /// <summary>A combo box whose items are check boxes; its text lists what is ticked.</summary>
    public class ComboBoxWithCheckBoxes : ComboBox
    {
        public ComboBoxWithCheckBoxes()
        {
            IsEditable = true;
            IsReadOnly = true;
        }

        /// <summary>Shows the titles of the ticked lines, comma-separated.</summary>
        public void SetText()
        {
            Text = string.Join(", ", Items.OfType<ComboWithCheckBoxesItem>().Where(i => i.IsSelected).Select(i => i.Title));
        }
    }

    /// <summary>A palette of colours; CurrentColorSet is raised when the user picks one.</summary>
    public class ColorPickerControlView : ContentControl
    {
        private static readonly Color[] Palette =
        {
            Colors.Red, Colors.Orange, Colors.Yellow, Colors.LimeGreen, Colors.Green, Colors.Cyan,
            Colors.DodgerBlue, Colors.Blue, Colors.Purple, Colors.Magenta, Colors.Brown, Colors.Gray
        };

        public ColorPickerControlView()
        {
            var panel = new WrapPanel { MaxWidth = 6 * 22 };
            foreach (var color in Palette)
            {
                var chosen = color;
                var button = new Button { Width = 20, Height = 20, Margin = new Thickness(1), Background = new SolidColorBrush(color) };
                button.Click += (s, e) =>
                {
                    CurrentColor = new SolidColorBrush(chosen);
                    CurrentColorSet?.Invoke(this, EventArgs.Empty);
                };
                panel.Children.Add(button);
            }
            Content = panel;
        }

        public SolidColorBrush CurrentColor { get; set; }

        public event EventHandler CurrentColorSet;
    }
}
