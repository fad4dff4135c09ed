using System;
using JetBrains.Annotations;
using Dalledor.IPL.Primitives;

namespace Recar2.Core
{
    /// <summary>Аргументы изменения состояния обнаружения движения.</summary>
    public sealed class MotionDetectedEventArgs : EventArgs
    {
        /// <summary>
        /// ProcessUnitCalc creates these on motion state changes, so HaveMotion is the new state.
        /// Matrix may be null.
        /// </summary>
        internal MotionDetectedEventArgs([CanBeNull] IVideoChannel videoChannel, [CanBeNull] Matrix matrix, bool haveMotion)
        {
            VideoChannel = videoChannel;
            Matrix = matrix;
            HaveMotion = haveMotion;
        }

        /// <summary>Есть ли движение (последние два кадра отличаются)</summary>
        public bool HaveMotion { get; }

        /// <summary>Матрица последнего кадра.</summary>
        public Matrix Matrix { get; }

        /// <summary>Видеоканал.</summary>
        public IVideoChannel VideoChannel { get; }
    }
}
