using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GUISDK
{
    /// <summary>
    /// A picture (a plate template) on a canvas whose width the user sets by dragging its right half; its top left
    /// corner stands at LeftPoint. Written from its caller (029's plate size window).
    /// </summary>
    public class EditableWidth : Border
    {
        private readonly Image _image = new Image { Stretch = Stretch.Fill };
        private Point? _dragStart;
        private double _widthAtStart;

        public EditableWidth()
        {
            Child = _image;
            Width = 100;
            BorderBrush = Brushes.Red;
            BorderThickness = new Thickness(1);
            Background = Brushes.Transparent;
            LeftPoint = new ObservablePoint();
            MouseLeftButtonDown += (s, e) =>
            {
                _dragStart = e.GetPosition(Parent as IInputElement);
                _widthAtStart = ActualWidth;
                CaptureMouse();
            };
            MouseMove += (s, e) =>
            {
                if (_dragStart.HasValue)
                    Width = Math.Max(1, _widthAtStart + e.GetPosition(Parent as IInputElement).X - _dragStart.Value.X);
            };
            MouseLeftButtonUp += (s, e) =>
            {
                _dragStart = null;
                ReleaseMouseCapture();
            };
        }

        public ImageSource ImageSource
        {
            get => _image.Source;
            set => _image.Source = value;
        }

        private ObservablePoint _leftPoint;

        /// <summary>Where the top left corner stands on the canvas.</summary>
        public ObservablePoint LeftPoint
        {
            get => _leftPoint;
            set
            {
                if (_leftPoint != null)
                    _leftPoint.PropertyChanged -= OnLeftPointChanged;
                _leftPoint = value;
                if (_leftPoint != null)
                    _leftPoint.PropertyChanged += OnLeftPointChanged;
                OnLeftPointChanged(this, null);
            }
        }

        private void OnLeftPointChanged(object sender, PropertyChangedEventArgs e)
        {
            Canvas.SetLeft(this, _leftPoint?.X ?? 0);
            Canvas.SetTop(this, _leftPoint?.Y ?? 0);
        }
    }
}
