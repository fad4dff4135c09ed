/*
 * Code-behind for the common config editor view. It keeps its view model from DataContext. When
 * its size changes, it tells the view model whether the width is small and replaces two
 * application-wide Border styles, choosing padding and margin by width. The styles are stored in
 * Application.Current.Resources under "WhiteBorderStyle" and "WhiteBorderStyleForBlur", so this
 * control's width sets them for every element that uses those keys.
 */
using System.Windows;
using System.Windows.Controls;
using GUISDK.Themes;

namespace Configurator.MainMenu
{
    public partial class CommonConfigEditor : UserControl
    {
        /// <summary>
        /// Width threshold in WPF device-independent units. Example: a width of 1350 gives the
        /// small layout, and 1351 gives the big one.
        /// </summary>
        const int MinWidthForFullButtonsWidth = 1350;
        CommonConfigEditorVm _vm;
        internal CommonConfigEditor()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var vm = args.NewValue as CommonConfigEditorVm;
            // A DataContext of any other type, or null, leaves _vm null.
            _vm = vm;
        }

        void CommonConfigEditor_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var isBigSize = e.NewSize.Width > MinWidthForFullButtonsWidth;
            // Requires a CommonConfigEditorVm as DataContext by the time the size changes, since
            // _vm is used here without a check.
            _vm.IsSmallSize = !isBigSize;

            // A WPF Style is sealed once it has been applied, so new Style objects are built on
            // every resize instead of editing the old ones.
            var style = new Style
                        {
                            TargetType = typeof(Border)
                        };

            var styleForBlurBorder = new Style
                                     {
                                        TargetType = typeof(Border)
                                     };

            style.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(5)));
            style.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1)));
            style.Setters.Add(new Setter(Border.BorderBrushProperty, StyleDictionary.LightBrush));
            style.Setters.Add(new Setter(Border.BackgroundProperty, StyleDictionary.WhiteBrush));
            style.Setters.Add(isBigSize ? _bigPaddingSetter : _smallPaddingSetter);
            style.Setters.Add(isBigSize ? _bigMarginSetter : _smallMarginSetter);
            // The blur style sets only a margin, and it matches the main style's margin except for
            // a top of 0.
            styleForBlurBorder.Setters.Add(isBigSize ? _bigMarginSetterForBlur : _smallMarginSetterForBlur);

            Application.Current.Resources["WhiteBorderStyle"] = style;
            Application.Current.Resources["WhiteBorderStyleForBlur"] = styleForBlurBorder;
        }

        /// <summary>
        /// Thickness is left, top, right, bottom: big padding is 65 on the sides and 25 on top and
        /// bottom, while small padding is 15 on the left and 5 elsewhere.
        /// </summary>
        readonly Setter _bigPaddingSetter = new Setter(Border.PaddingProperty, new Thickness(65, 25, 65, 25));
        readonly Setter _smallPaddingSetter = new Setter(Border.PaddingProperty, new Thickness(15, 5, 5, 5));

        readonly Setter _bigMarginSetter = new Setter(MarginProperty, new Thickness(0, 5, 20, 10));
        readonly Setter _smallMarginSetter = new Setter(MarginProperty, new Thickness(0, 5, 0, 5));

        readonly Setter _bigMarginSetterForBlur = new Setter(MarginProperty, new Thickness(0, 0, 20, 10));
        readonly Setter _smallMarginSetterForBlur = new Setter(MarginProperty, new Thickness(0, 0, 0, 5));
    }
}
