namespace Basic.Device.Alarm.Detection
{
    /// <summary>
    /// An area of the frame that a camera's motion detection watches, in parts of the frame (0..1); a new area
    /// covers the whole frame. IsDetected is the area's last state.
    /// </summary>
    public class DetectionArea
    {
        public DetectionArea()
        {
            Width = 1;
            Height = 1;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool IsDetected { get; set; }
    }
}
