using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FaceRecognition.Client.Common
{
    public static class BrushColorIntConverterHelper
    {
        /// <summary>
        /// Диграмма для цвета, который можно поместить на кнопку с помощью обычного биндинга т.к. есть конвертеры для кисти.
        /// Большой квадрат делится на равные по ширине квадраты разньіх цветов.
        /// </summary>
        public static DrawingBrush GetBrushFromColor(this List<Color> colors)
        {
            //размер кнопки
            var width = 200d;
            var height = 200d;

            var currentBrushNumber = 0;
            var db = new DrawingBrush();
            var drawingGroup = new DrawingGroup();

            // Each color gets an equal-width stripe; for example, 4 colors on the 200-unit width
            // give 50-unit stripes at x = 0, 50, 100 and 150.
            var brushwidth = width;
            if (colors.Count > 0)
            {
                brushwidth = width / colors.Count;
            }

            if (colors.Count == 0)
            {
                //только если нет групп просто, отображаем фон грид, иначе кнопка имеет прозрачную подложку из-за созданного драйт брашца, который не поддерживает растягивание при отображении
                var background = new GeometryDrawing(new SolidColorBrush(System.Windows.Media.Colors.Transparent), new Pen(Brushes.Black, 0D),
                    new RectangleGeometry(new Rect(0, 0, 0, 0)));
                drawingGroup.Children.Add(background);
            }

            foreach (var color in colors)
            {
                var df = new GeometryDrawing(new SolidColorBrush(color), new Pen(Brushes.Black, 0D),
                        new RectangleGeometry(new Rect(currentBrushNumber * brushwidth, 0, brushwidth, height)));
                drawingGroup.Children.Add(df);
                currentBrushNumber++;
            }
            // The stripe rectangles set the brush bounds, so every stripe scales together when the
            // brush is stretched.
            db.Opacity = 1;
            db.Drawing = drawingGroup;
            return db;
        }


        /// <summary>
        /// Unpacks ARGB from high byte to low; for example, 0xFF00FF00 gives A=255, R=0, G=255,
        /// B=0. A set top bit makes the int negative, but the byte cast still yields 255.
        /// </summary>
        public static Color GetColorFromInt(this int color)
        {
            return Color.FromArgb((byte)((color >> 24)), (byte)((color >> 16) & 0xFF), (byte)((color >> 8 & 0xFF)), (byte)(color & 255));
        }

        public static int GetIntFromColor(Color color)
        {
            // Inverse of GetColorFromInt; alpha 255 gives a negative int.
            return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
        }
    }
}
