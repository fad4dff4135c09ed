namespace FaceRecognition.Client.Common
{
    /// <summary>
    /// A part of a frame, as fractions of the frame's width and height.
    /// </summary>
    internal struct CropRect
    {
        public CropRect(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
