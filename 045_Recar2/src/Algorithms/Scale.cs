using System.Globalization;
using Dalledor;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет описание масштаба изображения.
    /// </summary>
    public readonly struct Scale
    {
        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="Scale" />.
        /// </summary>
        /// <param name="x">Коэффициент уменьшения по X.</param>
        /// <param name="y">Коэффициент уменьшения по Y.</param>
        public Scale(double x, double y)
        {
            // Zero passes this check, but a zero factor gives an infinite coordinate in
            // MatrixPack.GetOriginal.
            Argument.IsNotNegative(x, nameof(x));
            Argument.IsNotNegative(y, nameof(y));
            X = x;
            Y = y;
        }

        private const double NoScale = 1d;

        /// <summary>
        ///   Представляет масштаб по умолчанию.
        /// </summary>
        public static Scale Default { get; } = new Scale(NoScale, NoScale);

        /// <summary>
        ///   Возвращает коэффициент уменьшения по X.
        /// </summary>
        public double X { get; }

        /// <summary>
        ///   Возвращает коэффициент уменьшения по Y.
        /// </summary>
        public double Y { get; }

        /// <summary>
        ///   Возвращает признак того, что описание масштаба является значением по умолчанию.
        /// </summary>
        public bool IsDefault => X == NoScale && Y == NoScale;

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "X={0:0.0###}, Y={1:0.0###}", X, Y);
        }
    }
}
