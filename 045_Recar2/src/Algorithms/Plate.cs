using Dalledor.Primitives;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет результат распознавания номера.
    /// </summary>
    public class Plate
    {
        private readonly string _number;

        /// <summary>
        ///   Инциализирует новый экземпляр класса <see cref="Plate" />.
        /// </summary>
        public Plate(string number, string stencil, Point[] bounds)
        {
            _number = number;
            Stencil = stencil;
            Bounds = bounds;
        }

        /// <summary>
        ///   Возвращает представление неопределенного результата распознавания.
        /// </summary>
        public static readonly Plate Undefined = new Plate(null, null, null);

        /// <summary>
        ///   Возвращает номер.
        /// </summary>
        public string Number => IsUndefined ? "-" : _number;

        /// <summary>
        ///   Возвращает информацию о шаблоне номера.
        /// </summary>
        public string Stencil { get; }

        /// <summary>
        ///   Возвращает границы наилучшего найденого шаблона в координатах обработанного изображения.
        /// </summary>
        public Point[] Bounds { get; }

        /// <summary>
        ///   Возвращает признак неопределенного результата распознавания.
        /// </summary>
        public bool IsUndefined => string.IsNullOrWhiteSpace(_number);

        /// <summary>
        ///   Получает ограничивающий прямоугольник из заданного массива точек.
        /// </summary>
        /// <returns>Прямоугольник.</returns>
        public static Rectangle ToBoundedRectangle(Point[] points)
        {
            // A null or empty array gives the default rectangle rather than throwing.
            if(points == null || points.Length == 0)
                return default;

            int fx = points[0].X, fy = points[0].Y, lx = points[0].X, ly = points[0].Y;
            for(var i = 1; i < points.Length; i++)
            {
                var p = points[i];
                if(p.X < fx) fx = p.X;
                if(p.Y < fy) fy = p.Y;
                if(p.X > lx) lx = p.X;
                if(p.Y > ly) ly = p.Y;
            }

            // The rectangle is built from the extreme coordinates, so a single point gives a
            // zero-size rectangle.
            return Rectangle.FromLTRB(fx, fy, lx, ly);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{Number} {Stencil}, {ToBoundedRectangle(Bounds)}";
        }
    }
}
