using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GUISDK.Themes
{
    /// <summary>
    /// The client's look in code: the palette, fonts, sizes and the styles that views set on the
    /// elements they build.
    /// </summary>
    public static class StyleDictionary
    {
        public static readonly SolidColorBrush WhiteBrush = Frozen(0xFF, 0xFF, 0xFF);
        public static readonly SolidColorBrush LightBrush = Frozen(0xF7, 0xF7, 0xF7);
        public static readonly SolidColorBrush MainGrayBackgroundBrush = Frozen(0xF0, 0xF0, 0xF0);
        public static readonly SolidColorBrush GrayBrushForListBoxHeader = Frozen(0xE4, 0xE4, 0xE4);
        public static readonly SolidColorBrush LightGrayBrush = Frozen(0xD6, 0xD6, 0xD6);
        public static readonly SolidColorBrush DisabledGrayBrush = Frozen(0xB4, 0xB4, 0xB4);
        public static readonly SolidColorBrush GrayBrush = Frozen(0x8C, 0x8C, 0x8C);
        public static readonly SolidColorBrush DarkGrayBrush = Frozen(0x46, 0x46, 0x46);
        public static readonly SolidColorBrush LightBlueBrush = Frozen(0xC8, 0xE1, 0xF8);
        public static readonly SolidColorBrush BlueBrushForMouseOver = Frozen(0x3D, 0x9A, 0xEA);
        public static readonly SolidColorBrush BlueBrush = Frozen(0x1E, 0x7F, 0xD6);
        public static readonly SolidColorBrush DarkBlueBrush = Frozen(0x12, 0x4E, 0x85);
        public static readonly SolidColorBrush OrangeBrush = Frozen(0xF2, 0x8C, 0x28);
        public static readonly SolidColorBrush YellowBrush = Frozen(0xF5, 0xC8, 0x1E);
        private static readonly SolidColorBrush RedBrush = Frozen(0xD9, 0x34, 0x2B);

        public static readonly FontFamily RegularFontFamily = new FontFamily("Segoe UI");
        public static readonly double SmallFontSize = 11;
        public static readonly double RegularFontSize = 13;
        public static readonly double Configurator14FontSize = 14;
        public static readonly double ConfiguratorComponentsHeight = 26;

        public static readonly Style MainTextBlockStyle = TextStyle(RegularFontSize, DarkGrayBrush, FontWeights.Normal);
        public static readonly Style BodyTextTextBlockStyle = TextStyle(RegularFontSize, DarkGrayBrush, FontWeights.Normal);
        public static readonly Style SmallBodyTextTextBlockStyle = TextStyle(SmallFontSize, DarkGrayBrush, FontWeights.Normal);
        public static readonly Style TitleOfFieldTextBlockStyle = TextStyle(RegularFontSize, GrayBrush, FontWeights.SemiBold);
        public static readonly Style DarkMediumTextBlockStyle = TextStyle(Configurator14FontSize, DarkGrayBrush, FontWeights.Medium);
        public static readonly Style HintTextBlockStyle = TextStyle(SmallFontSize, GrayBrush, FontWeights.Normal);
        public static readonly Style ErrorTextBlockStyle = TextStyle(RegularFontSize, RedBrush, FontWeights.Normal);
        public static readonly Style WhiteSmallTextBlockStyle = TextStyle(SmallFontSize, WhiteBrush, FontWeights.Normal);
        public static readonly Style WhiteBigTextBlockStyle = TextStyle(18, WhiteBrush, FontWeights.SemiBold);

        public static readonly Style TextBoxStyle = ControlStyle(typeof(TextBox), WhiteBrush, DarkGrayBrush);
        public static readonly Style ComboboxStyle = ControlStyle(typeof(ComboBox), WhiteBrush, DarkGrayBrush);
        public static readonly Style CheckBoxStyleForConfigurator = ControlStyle(typeof(CheckBox), Brushes.Transparent, DarkGrayBrush);
        public static readonly Style BlueButtonImageStyle = ControlStyle(typeof(Button), BlueBrush, WhiteBrush);
        public static readonly Style DarkContextMenuStyle = ControlStyle(typeof(ContextMenu), DarkGrayBrush, WhiteBrush);
        public static readonly Style LightContextMenuStyle = ControlStyle(typeof(ContextMenu), WhiteBrush, DarkGrayBrush);
        public static readonly Style WindowStyle = ControlStyle(typeof(Window), MainGrayBackgroundBrush, DarkGrayBrush);

        private static SolidColorBrush Frozen(byte r, byte g, byte b)
        {
            var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }

        private static Style TextStyle(double fontSize, Brush foreground, FontWeight weight)
        {
            var style = new Style(typeof(TextBlock));
            style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, RegularFontFamily));
            style.Setters.Add(new Setter(TextBlock.FontSizeProperty, fontSize));
            style.Setters.Add(new Setter(TextBlock.ForegroundProperty, foreground));
            style.Setters.Add(new Setter(TextBlock.FontWeightProperty, weight));
            style.Seal();
            return style;
        }

        private static Style ControlStyle(System.Type targetType, Brush background, Brush foreground)
        {
            var style = new Style(targetType);
            style.Setters.Add(new Setter(Control.FontFamilyProperty, RegularFontFamily));
            style.Setters.Add(new Setter(Control.FontSizeProperty, RegularFontSize));
            style.Setters.Add(new Setter(Control.BackgroundProperty, background));
            style.Setters.Add(new Setter(Control.ForegroundProperty, foreground));
            style.Seal();
            return style;
        }
    }
}
