using System;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Imaging;

namespace Recar2.Core
{
    /// <summary>
    /// Предоставляет информацию об Imaging.Matrix
    /// а также время, когда он был сделан
    /// и из какой видеокамеры получен.
    /// </summary>
    public sealed class LinkedMatrix
    {
        /// <summary>
        /// Время получения матрицы.
        /// </summary>
        public DateTime Timestamp;

        /// <summary>
        /// Возвращает videoChannel матрицы.
        /// </summary>
        public IVideoChannel VideoChannel { get; }

        /// <summary>
        /// Never null, because the constructor checks it. VideoChannel is not checked and may be
        /// null.
        /// </summary>
        public IImageMatrix Matrix { get; }


        /// <summary>
        /// Timestamp is a public field, so it stays writable after construction, unlike the other
        /// members.
        /// </summary>
        public LinkedMatrix(IVideoChannel videoChannel, IImageMatrix matrix, DateTime timestamp)
        {
            Verify.Argument.IsNotNull(matrix, nameof(matrix));
            VideoChannel = videoChannel;
            Matrix = matrix;
            Timestamp = timestamp;
        }
    }

}
