using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GUISDK.Themes;

namespace GUISDK.Controls
{
    /// <summary>The client's large button with a picture (its content) in the blue style.</summary>
    public class BigButtonWithImage : Button
    {
        public BigButtonWithImage()
        {
            Style = StyleDictionary.BlueButtonImageStyle;
        }

        /// <summary>The picture (a path icon of <see cref="PathIconDictionary"/>), shown as the button's content.</summary>
        public Geometry PathImage
        {
            get { return (Content as System.Windows.Shapes.Path)?.Data; }
            set { Content = new System.Windows.Shapes.Path { Data = value, Fill = Foreground, Stretch = Stretch.Uniform }; }
        }
    }

    /// <summary>The toggle form of <see cref="BigButtonWithImage"/>.</summary>
    public class BigToggleButtonWithImage : ToggleButton
    {
        public BigToggleButtonWithImage()
        {
            Background = StyleDictionary.BlueBrush;
            Foreground = StyleDictionary.WhiteBrush;
        }
    }

    /// <summary>A round "?" button that opens help; the page is its Tag or its command's.</summary>
    public class HelpButton : Button
    {
        public HelpButton()
        {
            Content = "?";
            MinWidth = 22;
            MinHeight = 22;
        }

        /// <summary>The help shown when the pointer rests on the button.</summary>
        public string HelpText
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }
    }

    /// <summary>A spinning-bar sign that something is loading.</summary>
    public class LoadingIndicator : ContentControl
    {
        public LoadingIndicator()
        {
            Content = new ProgressBar { IsIndeterminate = true, Height = 6, MinWidth = 60 };
        }
    }

    /// <summary>A check box with a third, "not set", state.</summary>
    public class NullableCheckBox : CheckBox
    {
        public NullableCheckBox()
        {
            IsThreeState = true;
            Style = StyleDictionary.CheckBoxStyleForConfigurator;
        }
    }

    /// <summary>A content area kept free for something that comes later.</summary>
    public class PlaceHolder : ContentControl
    {
    }

    /// <summary>A list view in the client's style.</summary>
    public class StyledListView : ListView
    {
        public StyledListView()
        {
            Background = StyleDictionary.WhiteBrush;
            BorderBrush = StyleDictionary.LightGrayBrush;
        }
    }

    /// <summary>A password box that shows a hint while it is empty.</summary>
    public class PasswordBoxWithHint : ContentControl
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.Register(
            "Hint", typeof(string), typeof(PasswordBoxWithHint), new PropertyMetadata(string.Empty, (d, e) => ((PasswordBoxWithHint)d)._hint.Text = (string)e.NewValue));

        private readonly PasswordBox _passwordBox = new PasswordBox();
        private readonly TextBlock _hint = new TextBlock { IsHitTestVisible = false, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Style = StyleDictionary.HintTextBlockStyle };

        public PasswordBoxWithHint()
        {
            var grid = new Grid();
            grid.Children.Add(_passwordBox);
            grid.Children.Add(_hint);
            Content = grid;
            _passwordBox.PasswordChanged += (s, e) => _hint.Visibility = _passwordBox.Password.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public string Password
        {
            get { return _passwordBox.Password; }
            set { _passwordBox.Password = value; }
        }
    }
}
