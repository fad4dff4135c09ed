using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SolveTro.Controls
{
    /// <summary>
    /// A spinning ring shown while something loads: visible and turning only while IsRunning.
    /// </summary>
    public class LoadingIndicator : ContentControl
    {
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(LoadingIndicator),
                                        new PropertyMetadata(false, (d, e) => ((LoadingIndicator)d).Apply((bool)e.NewValue)));

        private readonly RotateTransform _rotation = new RotateTransform();
        private readonly DoubleAnimation _turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)))
                                                     { RepeatBehavior = RepeatBehavior.Forever };

        public LoadingIndicator()
        {
            Content = new Ellipse
                          {
                              Stroke = Brushes.Gray,
                              StrokeThickness = 6,
                              StrokeDashArray = new DoubleCollection { 2, 1 },
                              RenderTransformOrigin = new Point(0.5, 0.5),
                              RenderTransform = _rotation
                          };
            Apply(false);
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public void StartAnimation()
        {
            IsRunning = true;
        }

        public void StopAnimation()
        {
            IsRunning = false;
        }

        private void Apply(bool running)
        {
            Visibility = running ? Visibility.Visible : Visibility.Collapsed;
            _rotation.BeginAnimation(RotateTransform.AngleProperty, running ? _turn : null);
        }
    }
}
