using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor.Config;

namespace Gardalor.GUI.PlansViewer
{
    /// <summary>
    /// The picture of one provider for one channel, drawn over a plan within the camera's field of view: stretched
    /// over the field of view's bounds and cut to its quadrangle. It takes no mouse input, so the field of view under
    /// it stays editable.
    /// </summary>
    public class FieldOfViewImage : Canvas
    {
        private readonly Image _image = new Image { Stretch = Stretch.Fill };

        public FieldOfViewImage()
        {
            IsHitTestVisible = false;
            Children.Add(_image);
        }

        public Guid ChannelId { get; set; }

        /// <summary>The field-of-view picture provider whose pictures it shows.</summary>
        public Guid ProviderId { get; set; }

        public void ShowPicture(BitmapSource picture, CameraFieldOfView fieldOfView)
        {
            var bounds = FieldOfViewUtils.GetBounds(fieldOfView);
            _image.Source = picture;
            _image.Width = bounds.Width;
            _image.Height = bounds.Height;
            SetLeft(_image, bounds.Left);
            SetTop(_image, bounds.Top);
            var outline = new StreamGeometry();
            using (var context = outline.Open())
            {
                context.BeginFigure(Offset(fieldOfView.TopLeftPoint, bounds), true, true);
                context.PolyLineTo(new[] { Offset(fieldOfView.TopRightPoint, bounds), Offset(fieldOfView.BottomRightPoint, bounds),
                    Offset(fieldOfView.BottomLeftPoint, bounds) }, false, false);
            }
            _image.Clip = outline;
        }

        public void ClearPicture()
        {
            _image.Source = null;
        }

        private static Point Offset(Point point, Rect bounds)
        {
            return new Point(point.X - bounds.Left, point.Y - bounds.Top);
        }
    }
}
