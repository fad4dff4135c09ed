using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using GUISDK.Themes;

namespace Gardalor.GUI
{
    /// <summary>What a <see cref="FilteredTextBox"/> lets the user type.</summary>
    public enum FilteredTextBoxType
    {
        Any,
        Integer,
        Digits,
        Letters,
        Punctuation,
        Symbol,
        Text
    }

    /// <summary>A text box that refuses typed characters that its Type does not allow.</summary>
    public class FilteredTextBox : TextBox
    {
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            "Type", typeof(FilteredTextBoxType), typeof(FilteredTextBox), new FrameworkPropertyMetadata(FilteredTextBoxType.Any));

        public FilteredTextBoxType Type
        {
            get { return (FilteredTextBoxType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>Whether the typed text may go in; Integer also lets a leading minus through.</summary>
        public static bool IsAllowed(FilteredTextBoxType type, string typed, int caretIndex)
        {
            foreach (var c in typed)
            {
                bool ok;
                switch (type)
                {
                    case FilteredTextBoxType.Integer:
                        ok = char.IsDigit(c) || (c == '-' && caretIndex == 0);
                        break;
                    case FilteredTextBoxType.Digits:
                        ok = char.IsDigit(c);
                        break;
                    case FilteredTextBoxType.Letters:
                        ok = char.IsLetter(c);
                        break;
                    case FilteredTextBoxType.Punctuation:
                        ok = char.IsPunctuation(c);
                        break;
                    case FilteredTextBoxType.Symbol:
                        ok = char.IsSymbol(c);
                        break;
                    case FilteredTextBoxType.Text:
                        ok = char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == '-';
                        break;
                    default:
                        ok = true;
                        break;
                }
                if (!ok)
                    return false;
            }
            return true;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (!IsAllowed(Type, e.Text, CaretIndex))
                e.Handled = true;
        }
    }

    /// <summary>A toggle button that the user cannot toggle while LockToggle is set (only code changes it then).</summary>
    public class LockableToggleButton : ToggleButton
    {
        public bool LockToggle { get; set; }

        protected override void OnToggle()
        {
            if (!LockToggle)
                base.OnToggle();
        }
    }

    /// <summary>
    /// A search field: shows DefaultText while empty and raises TextChangedDelayed once the user
    /// stops typing for half a second.
    /// </summary>
    public class SearchBox : ContentControl
    {
        private readonly TextBox _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly TextBlock _hint = new TextBlock { IsHitTestVisible = false, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Style = StyleDictionary.HintTextBlockStyle };
        private readonly DispatcherTimer _delay = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        public SearchBox()
        {
            var grid = new Grid();
            grid.Children.Add(_textBox);
            grid.Children.Add(_hint);
            Content = grid;
            _textBox.TextChanged += (s, e) =>
            {
                _hint.Visibility = _textBox.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
                _delay.Stop();
                _delay.Start();
            };
            _delay.Tick += (s, e) =>
            {
                _delay.Stop();
                TextChangedDelayed?.Invoke(this, EventArgs.Empty);
            };
        }

        public string DefaultText
        {
            get { return _hint.Text; }
            set { _hint.Text = value; }
        }

        public string SearchButtonToolTip
        {
            get { return _textBox.ToolTip as string; }
            set { _textBox.ToolTip = value; }
        }

        public string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        public event EventHandler TextChangedDelayed;
    }

    /// <summary>A date and a time of day in one field; Value is null while nothing is chosen.</summary>
    public class DateTimePicker : ContentControl
    {
        private readonly DatePicker _date = new DatePicker();
        private readonly TextBox _time = new TextBox { MinWidth = 60, Margin = new Thickness(4, 0, 0, 0) };
        private bool _updating;

        public DateTimePicker()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_date);
            panel.Children.Add(_time);
            Content = panel;
            _date.SelectedDateChanged += (s, e) => OnEdited();
            _time.LostFocus += (s, e) => OnEdited();
        }

        public DateTime? Value
        {
            get
            {
                if (_date.SelectedDate == null)
                    return null;
                TimeSpan time;
                return TimeSpan.TryParse(_time.Text, CultureInfo.InvariantCulture, out time) ? _date.SelectedDate.Value.Date + time : _date.SelectedDate.Value.Date;
            }
            set
            {
                _updating = true;
                _date.SelectedDate = value?.Date;
                _time.Text = value?.ToString("HH:mm:ss", CultureInfo.InvariantCulture) ?? string.Empty;
                _updating = false;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;

        private void OnEdited()
        {
            if (!_updating)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The date-and-time picker in the client's style.</summary>
    public class McDateTimePicker : DateTimePicker
    {
    }

    /// <summary>The list box whose item template holds <see cref="EditableTextBlock"/>s, so that its lines can be renamed in place.</summary>
    public class EditableListBox : ListBox
    {
    }
}
