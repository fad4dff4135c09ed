using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Image = System.Windows.Controls.Image;

namespace Gardalor.GUI.BalloonTips
{
    /// <summary>
    /// A balloon with an icon and a panel of content, pointing at a control by an edge mark. Placed in a view it
    /// shows in place (ShowComponent / TryHide); TryShow opens one beside a control in a popup for a while, and
    /// TryHide(tip) closes it.
    /// </summary>
    public class BalloonTip : UserControl
    {
        private readonly Image _icon = new Image { Width = 16, Height = 16, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Top };
        private readonly Polygon _edge = new Polygon
        {
            Points = new PointCollection { new System.Windows.Point(0, 10), new System.Windows.Point(8, 0), new System.Windows.Point(16, 10) },
            Fill = System.Windows.Media.Brushes.LightYellow,
            Stroke = System.Windows.Media.Brushes.Gray,
            Margin = new Thickness(12, 0, 12, -1),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        private Popup _popup;
        private DispatcherTimer _timer;

        /// <summary>The balloon's own content, beside the icon.</summary>
        public StackPanel UserPanel { get; } = new StackPanel { Margin = new Thickness(4) };

        public BalloonTip()
        {
            var body = new DockPanel();
            DockPanel.SetDock(_icon, Dock.Left);
            body.Children.Add(_icon);
            body.Children.Add(UserPanel);
            var root = new StackPanel();
            root.Children.Add(_edge);
            root.Children.Add(new Border
            {
                Background = System.Windows.Media.Brushes.LightYellow,
                BorderBrush = System.Windows.Media.Brushes.Gray,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(4),
                Child = body
            });
            Content = root;
        }

        public void SetIcon(Icon icon)
        {
            _icon.Source = icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>Sets the icon's side; a hidden icon takes no room.</summary>
        public void SetIconSize(double size, bool isVisible)
        {
            _icon.Width = size;
            _icon.Height = size;
            _icon.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Where along the balloon's top its edge mark points.</summary>
        public void SetEdgeHorizontalAlligment(HorizontalAlignment alignment)
        {
            _edge.HorizontalAlignment = alignment;
        }

        /// <summary>Shows the balloon in place, fading in over the given milliseconds.</summary>
        public void ShowComponent(int fadeInMilliseconds)
        {
            Visibility = Visibility.Visible;
            BeginAnimation(OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(fadeInMilliseconds)));
        }

        /// <summary>Hides the balloon (closes its popup when it was opened by TryShow).</summary>
        public void TryHide()
        {
            _timer?.Stop();
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        public static void TryHide(BalloonTip tip)
        {
            tip?.TryHide();
        }

        /// <summary>
        /// Opens a balloon with the text under the target after the delay (when canShow allows it then) and closes it
        /// after the duration (0: it stays until hidden). firstOpenHandler runs when it opens, lastclosedHandler when
        /// it closes.
        /// </summary>
        public static BalloonTip TryShow(FrameworkElement target, string text, Icon icon, int delay = 0, int duration = 0,
            Func<bool> canShow = null, RoutedEventHandler firstOpenHandler = null, RoutedEventHandler lastclosedHandler = null)
        {
            if (target == null)
            {
                return null;
            }
            var tip = new BalloonTip();
            tip.SetIcon(icon);
            tip.UserPanel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 300 });
            tip._popup = new Popup { Child = tip, PlacementTarget = target, Placement = PlacementMode.Bottom, AllowsTransparency = true, StaysOpen = true };
            tip._popup.Opened += (s, e) => firstOpenHandler?.Invoke(tip, new RoutedEventArgs());
            tip._popup.Closed += (s, e) => lastclosedHandler?.Invoke(tip, new RoutedEventArgs());
            tip._timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(delay, 1)) };
            tip._timer.Tick += (s, e) =>
            {
                tip._timer.Stop();
                if (tip._popup.IsOpen)
                {
                    tip._popup.IsOpen = false;
                    return;
                }
                if (canShow != null && !canShow())
                {
                    return;
                }
                tip._popup.IsOpen = true;
                if (duration > 0)
                {
                    tip._timer.Interval = TimeSpan.FromMilliseconds(duration);
                    tip._timer.Start();
                }
            };
            tip._timer.Start();
            return tip;
        }
    }
}
