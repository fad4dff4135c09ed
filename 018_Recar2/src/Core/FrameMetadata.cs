/*
 * Carries a preset and a display image alongside a frame. Clone makes a copy of both, and CopyTo
 * moves them into another FrameMetadata, reusing the target's display matrix when both sides have
 * one.
 */
using System;
using Dalledor;
using Dalledor.Imaging;
using Dalledor.Verify;
using Recar2.Algorithms;
using Recar2.Core.FramePresets;

namespace Recar2.Core
{
    /// <summary>
    /// Сопровождает кадр в потоке
    /// </summary>
    public sealed class FrameMetadata : IFrameMetadata
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="preset">Предустановки</param>
        /// <param name="displayMatrix">Матрица для отображения</param>
        public FrameMetadata(Preset preset, IImageMatrix displayMatrix)
        {
            Preset = preset;
            DisplayMatrix = displayMatrix;
        }

        public IFrameMetadata Clone()
        {
            return new FrameMetadata(Preset?.Clone(), (IImageMatrix)DisplayMatrix?.Clone());
        }

        public void CopyTo(IFrameMetadata metadata)
        {
            Argument.IsNotNull(metadata, nameof(metadata));
            // The class is sealed, so the type check means the target is exactly a FrameMetadata
            // and the cast below holds.
            Argument.IsOfType(metadata, GetType(), nameof(metadata));

            var frame = (FrameMetadata)metadata;
            frame.Preset = Preset?.Clone();

            // A null source clears the target's matrix, and a target without a matrix gets a
            // clone. Otherwise the contents are copied into the matrix the target already holds.
            if (DisplayMatrix == null)
                frame.DisplayMatrix = null;
            else if (frame.DisplayMatrix == null)
                frame.DisplayMatrix = (IImageMatrix)DisplayMatrix.Clone();
            else
            {
                DisplayMatrix.CopyTo(frame.DisplayMatrix);
            }
        }

        public Preset Preset;

        public IImageMatrix DisplayMatrix { get; private set; }
    }
}
