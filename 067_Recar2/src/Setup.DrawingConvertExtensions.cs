using Dalledor.Primitives;

namespace Recar2
{
    /// <summary>
    /// Copies fields one to one between the System.Drawing and Dalledor.Primitives types, with no
    /// scaling or validation.
    /// </summary>
    public static class DrawingConvertExtensions
    {
        public static Size ToSize(this System.Drawing.Size size) {
            return new Size(size.Width, size.Height);
        }

        public static System.Drawing.Size ToSize(this Size size) {
            return new System.Drawing.Size(size.Width, size.Height);
        }

        public static Rectangle ToRect(this System.Drawing.Rectangle rect) {
            return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static System.Drawing.Rectangle ToRect(this Rectangle rect) {
            return new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
