using System.Globalization;
using Dalledor;
using Dalledor.IPL.Primitives;
using Dalledor.Primitives;
using Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Представляет пакет матриц для обработки.
    /// </summary>
    public sealed class MatrixPack
    {
        private readonly Scale _scale;
        private Rectangle _bounds;

        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="MatrixPack" />.
        /// </summary>
        public MatrixPack(Matrix originalMatrix, Matrix matrix, Rectangle bounds, Scale scale)
        {
            Argument.IsNotNull(originalMatrix, nameof(originalMatrix));
            Argument.IsNotNull(matrix, nameof(matrix));

            OriginalMatrix = originalMatrix;
            Matrix = matrix;
            _bounds = bounds;
            _scale = scale;
        }

        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="MatrixPack" />.
        /// </summary>
        public MatrixPack(Matrix matrix) :
            this(matrix, matrix, new Rectangle(0, 0, matrix.Width, matrix.Height), Scale.Default)
        {
        }

        /// <summary>
        ///   Возвращает исходную матрицу.
        /// </summary>
        public Matrix OriginalMatrix { get; }

        /// <summary>
        ///   Возвращает обрабатываемую матрицу.
        /// </summary>
        public Matrix Matrix { get; }

        /// <summary>
        ///   По заданному прямоугольнику получает аналогичный прямоугольник для оригинального изображения.
        /// </summary>
        /// <param name="rect">Прямоугольник для трансформации.</param>
        /// <returns>Прямоугольник в координатах оригинального изображения.</returns>
        public Rectangle GetOriginal(Rectangle rect)
        {
            // Scale is a reduction factor, so dividing maps back up: with X = 0.5, bounds.X = 100
            // and x = 40, the original x is 100 + 80 = 180.
            int GetOriginalX(int x) => (int) (_bounds.X + x / _scale.X);
            int GetOriginalY(int y) => (int) (_bounds.Y + y / _scale.Y);

            var left = GetOriginalX(rect.X);
            var top = GetOriginalY(rect.Y);
            // Right and Bottom are mapped on their own rather than scaling the width, so
            // truncation can shift the width by one pixel.
            var right = GetOriginalX(rect.Right);
            var bottom = GetOriginalY(rect.Bottom);

            return Rectangle.FromLTRB(left, top, right, bottom);
        }
        
        public override string ToString()
        {
            // Width and Height are integers, so the 0.0### format prints them with a single
            // trailing ".0".
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0###} x {1:0.0###}, scale: {2:0.0###} x {3:0.0###}, bounds: {4}", 
                Matrix.Width, Matrix.Height, _scale.X, _scale.Y, _bounds);
        }
    }
}
