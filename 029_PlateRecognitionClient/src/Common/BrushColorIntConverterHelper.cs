/*
 * Builds WPF brushes from lists of colours and converts between colours and packed 32-bit ARGB
 * integers. GetBrushFromColor lays the colours side by side as equal vertical stripes in a 200×200
 * drawing. GetColorFromInt and GetIntFromColor use the same byte layout, so a value survives a
 * round trip.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace PlateRecognition.Client.Common
{
    public static class BrushColorIntConverterHelper
    {
        /// <summary>
        /// For three colours each stripe is 200 / 3 ≈ 66.67 wide, placed at x = 0, 66.67 and
        /// 133.33, all 200 high.
        /// </summary>
        public static DrawingBrush GetBrushFromColor(List<Color> colors)
        {
            const double width = 200;
            const double height = 200;
            int k = 0;

            DrawingBrush newBrush = new DrawingBrush();
            DrawingGroup newDrawingGroup = new DrawingGroup();

            double rectWidth = width;
            if (colors.Count > 0)
                rectWidth = width / colors.Count;

            double rectHeight = height;
            // An empty list yields one transparent, zero-sized rectangle, so the brush's drawing
            // group still has a child.
            if (colors.Count == 0)
            {
                GeometryDrawing newDrawingNull = new GeometryDrawing(new SolidColorBrush(Colors.Transparent), new Pen(Brushes.Black, 0), new RectangleGeometry(new System.Windows.Rect(0, 0, 0, 0)));
                newDrawingGroup.Children.Add(newDrawingNull);
            }
            foreach (var color in colors)
            {
                GeometryDrawing newDrawing = new GeometryDrawing(new SolidColorBrush(color), new Pen(Brushes.Black, 0), new RectangleGeometry(new System.Windows.Rect(k * rectWidth, 0, rectWidth, rectHeight)));
                newDrawingGroup.Children.Add(newDrawing);
                k++;
            }
            newBrush.Opacity = 1;
            newBrush.Drawing = newDrawingGroup;
            return newBrush;
        }

        /// <summary>
        /// Bits 24–31 become alpha, 16–23 red, 8–15 green and 0–7 blue, whatever the local names
        /// say; 0xFF102030 gives A=255, R=0x10, G=0x20, B=0x30.
        /// </summary>
        public static Color GetColorFromInt(this int color)
        {
            var a = (byte)(color >> 24);
            var r = (byte)(color >> 16);
            var b = (byte)(color >> 8);
            var g = (byte)(color);
            return Color.FromArgb(a, r, b, g);
        }

        public static int GetIntFromColor(Color color)
        {
            // An alpha of 128 or more sets the sign bit, so opaque colours give negative integers.
            int intcolor = (color.A << 24) | (color.R << 16) | (color.G << 8) | (color.B);
            return intcolor;
        }
    }
}
