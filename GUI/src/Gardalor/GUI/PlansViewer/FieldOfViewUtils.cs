using System.Windows;
using Gardalor.Config;
using GUISDK;

namespace Gardalor.GUI.PlansViewer
{
    public static class FieldOfViewUtils
    {
        /// <summary>
        /// The quadrangle of a camera's field of view, its corners at those of the camera's field of view. A camera
        /// whose field of view was never drawn (all corners at the origin) gets one in front of it (to its right,
        /// widening away from it), which is written into the camera as well.
        /// </summary>
        public static CameraFieldOfViewControl CreateEdittableQuadrangle(PlansCamera camera)
        {
            var fieldOfView = camera.CameraFieldOfView ?? (camera.CameraFieldOfView = new CameraFieldOfView());
            if (IsEmpty(fieldOfView))
            {
                var x = camera.abscissa;
                var y = camera.ordinata;
                fieldOfView.TopLeftPoint = new Point(x + 20, y - 20);
                fieldOfView.TopRightPoint = new Point(x + 120, y - 60);
                fieldOfView.BottomRightPoint = new Point(x + 120, y + 60);
                fieldOfView.BottomLeftPoint = new Point(x + 20, y + 20);
            }
            return new CameraFieldOfViewControl
            {
                ChannelId = camera.channel_id,
                TopLeftPoint = new ObservablePoint(fieldOfView.TopLeftPoint),
                TopRightPoint = new ObservablePoint(fieldOfView.TopRightPoint),
                BottomRightPoint = new ObservablePoint(fieldOfView.BottomRightPoint),
                BottomLeftPoint = new ObservablePoint(fieldOfView.BottomLeftPoint)
            };
        }

        /// <summary>The smallest rectangle that holds the field of view.</summary>
        public static Rect GetBounds(CameraFieldOfView fieldOfView)
        {
            var bounds = new Rect(fieldOfView.TopLeftPoint, fieldOfView.TopRightPoint);
            bounds.Union(fieldOfView.BottomRightPoint);
            bounds.Union(fieldOfView.BottomLeftPoint);
            return bounds;
        }

        private static bool IsEmpty(CameraFieldOfView fieldOfView)
        {
            return fieldOfView.TopLeftPoint == default(Point) && fieldOfView.TopRightPoint == default(Point)
                   && fieldOfView.BottomRightPoint == default(Point) && fieldOfView.BottomLeftPoint == default(Point);
        }
    }
}
