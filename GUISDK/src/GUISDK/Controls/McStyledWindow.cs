using System;
using System.Windows;
using System.Windows.Controls;
using GUISDK.Themes;

namespace GUISDK.Controls
{
    /// <summary>
    /// A window in the client's style. With IsBlackoutEffectEnabled its owner is dimmed while it
    /// is open.
    /// </summary>
    public class McStyledWindow : Window
    {
        private double _ownerOpacity = 1;

        public McStyledWindow()
        {
            Style = StyleDictionary.WindowStyle;
            ShowInTaskbar = false;
        }

        public bool IsBlackoutEffectEnabled { get; set; }

        /// <summary>The user left the sub-page with the back button.</summary>
        public event Action Back;

        private object _contentBeforeBack;

        /// <summary>
        /// Shows a sub-page header over the window's content: a back button and the second header.
        /// The back button takes the header away again and raises Back.
        /// </summary>
        public void ShowBackButtonWithSecondHeader(string secondHeader)
        {
            if (_contentBeforeBack != null)
                return;
            var content = Content;
            _contentBeforeBack = content;
            Content = null;

            var panel = new DockPanel();
            var back = new Button { Content = "\u2190", MinWidth = 28, Margin = new Thickness(0, 0, 8, 0) };
            back.Click += (s, e) =>
            {
                var original = _contentBeforeBack;
                _contentBeforeBack = null;
                Content = null;
                panel.Children.Clear();
                Content = original;
                Back?.Invoke();
            };
            var bar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8) };
            bar.Children.Add(back);
            bar.Children.Add(new TextBlock { Text = secondHeader, Style = StyleDictionary.DarkMediumTextBlockStyle, VerticalAlignment = VerticalAlignment.Center });
            DockPanel.SetDock(bar, Dock.Top);
            panel.Children.Add(bar);
            if (content is UIElement)
                panel.Children.Add((UIElement)content);
            else
                panel.Children.Add(new ContentControl { Content = content });
            Content = panel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (BlueStyleSingleton.Instance.UseBlueHeader)
            {
                BorderBrush = StyleDictionary.BlueBrush;
                BorderThickness = new Thickness(BorderThickness.Left, 4, BorderThickness.Right, BorderThickness.Bottom);
            }
            if (IsBlackoutEffectEnabled && Owner != null)
            {
                _ownerOpacity = Owner.Opacity;
                Owner.Opacity = _ownerOpacity / 2;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (IsBlackoutEffectEnabled && Owner != null)
                Owner.Opacity = _ownerOpacity;
            base.OnClosed(e);
        }
    }
}
