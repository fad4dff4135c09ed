using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gardalor.GUI
{
    /// <summary>
    /// A text that the user can rename in place: in edit mode it turns into a text box; Enter or
    /// leaving the box keeps the new text, Escape brings the old one back.
    /// </summary>
    public class EditableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(EditableTextBlock),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((EditableTextBlock)d).ShowText()));

        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
            "TextWrapping", typeof(TextWrapping), typeof(EditableTextBlock),
            new PropertyMetadata(TextWrapping.NoWrap, (d, e) => ((EditableTextBlock)d)._textBlock.TextWrapping = (TextWrapping)e.NewValue));

        private readonly TextBlock _textBlock = new TextBlock();
        private readonly TextBox _textBox = new TextBox { Visibility = Visibility.Collapsed };
        private bool _isInEditMode;

        public EditableTextBlock()
        {
            var panel = new Grid();
            panel.Children.Add(_textBlock);
            panel.Children.Add(_textBox);
            Content = panel;
            _textBox.KeyDown += OnTextBoxKeyDown;
            _textBox.LostKeyboardFocus += (s, e) => IsInEditMode = false;
            MouseDoubleClick += (s, e) => { if (IsEditable) IsInEditMode = true; };
            ShowText();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>Raised after the user changed the text in place (the bound source already holds it).</summary>
        public event System.EventHandler TextChanged;

        /// <summary>Whether the text may be edited at all.</summary>
        public bool IsEditable { get; set; }

        /// <summary>Shows the text box (only for an editable text); leaving edit mode keeps what was typed.</summary>
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set
            {
                if (value && !IsEditable || value == _isInEditMode)
                    return;
                _isInEditMode = value;
                if (value)
                {
                    _textBox.Text = Text;
                    _textBox.Visibility = Visibility.Visible;
                    _textBlock.Visibility = Visibility.Collapsed;
                    _textBox.Focus();
                    _textBox.SelectAll();
                }
                else
                {
                    var oldText = Text;
                    Text = _textBox.Text;
                    _textBox.Visibility = Visibility.Collapsed;
                    _textBlock.Visibility = Visibility.Visible;
                    if (Text != oldText)
                        TextChanged?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        private void ShowText()
        {
            _textBlock.Text = Text;
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                IsInEditMode = false;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                _textBox.Text = Text;
                IsInEditMode = false;
                e.Handled = true;
            }
        }
    }
}
