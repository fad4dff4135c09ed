/*
 * Carries a frame timestamp, the video channel, the frame preset and a list of image matrices for
 * a channel update event. Callers either pass any set of matrices directly, or pass an optional
 * colour matrix and an optional luminance matrix, which WrapMatrices packs into the list. The
 * typed accessors then search that list by type.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;

using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Video;

using Recar2.Core.FramePresets;

#endregion

namespace Recar2.Core
{
    /// <summary>Обработчик события обновления матрицы изображения канала.</summary>
    public class ChannelMatrixUpdatedEventArgs : MatrixUpdatedEventArgs
    {
        /// <summary>
        /// Packs the two optional matrices into an array, skipping null ones and putting colour
        /// before luminance. With both null the array is empty, so GetMatrix returns null for every
        /// type.
        /// </summary>
        [NotNull, ItemNotNull]
        private static IImageMatrix[] WrapMatrices(ColorMatrix colorMatrix, Matrix matrix)
        {
            if (colorMatrix == null)
            {
                if (matrix == null)
                {
                    return new IImageMatrix[0];
                }

                return new IImageMatrix[] { matrix };
            }

            if (matrix == null)
            {
                return new IImageMatrix[] { colorMatrix };
            }

            return new IImageMatrix[] { colorMatrix, matrix };
        }

        /// <summary>Видео-канал.</summary>
        [NotNull]
        public IVideoChannel VideoChannel { get; }

        public Preset Preset { get; }

        /// <summary>Матрицы изображения.</summary>
        [NotNull, ItemNotNull]
        public IReadOnlyList<IImageMatrix> Matrices { get; }

        /// <summary>Матрица RGB изображения.</summary>
        [CanBeNull]
        public ColorMatrix ColorMatrix => GetMatrix<ColorMatrix>();

        /// <summary>Матрица яркости изображения.</summary>
        [CanBeNull]
        public Matrix Matrix => GetMatrix<Matrix>();

        public ChannelMatrixUpdatedEventArgs(DateTime timeStamp, [NotNull] IVideoChannel videoChannel, Preset preset,
                                             [NotNull][ItemNotNull] params IImageMatrix[] matrices)
            : base(timeStamp)
        {
            // The array is stored as given, without a copy, so later changes the caller makes to
            // it show through Matrices.
            Verify.Argument.IsNotNull(matrices, nameof(matrices));

            VideoChannel = videoChannel;
            Preset = preset;
            Matrices = matrices;
        }

        public ChannelMatrixUpdatedEventArgs(DateTime timeStamp, [NotNull] IVideoChannel videoChannel, Preset preset, ColorMatrix colorMatrix, Matrix matrix)
            : this(timeStamp, videoChannel, preset, WrapMatrices(colorMatrix, matrix))
        {
        }

        [CanBeNull]
        public T GetMatrix<T>() where T : class, IImageMatrix
        {
            // Returns the first matrix assignable to T in list order, so when several match the
            // earlier one wins; returns null when none does.
            return Matrices.OfType<T>().FirstOrDefault();
        }

    }
}
