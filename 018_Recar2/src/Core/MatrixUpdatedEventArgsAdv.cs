/*
 * Update event arguments that add one untyped, optional payload to the base timestamp; readers
 * must cast MISC to whatever type the sender stored.
 */
#region Using Directives

using System;

using JetBrains.Annotations;

using Dalledor.Video;

#endregion

namespace Recar2.Core
{
    /// <summary>
    /// Для работы с визуализацией
    /// </summary>
    public class MatrixUpdatedEventArgsAdv : MatrixUpdatedEventArgs
    {

        public MatrixUpdatedEventArgsAdv(DateTime time, [CanBeNull] object misc)
            : base(time)
        {
            MISC = misc;
        }

        /// <summary>Варианты номера для визуализации</summary>
        [CanBeNull]
        public object MISC { get; }
    }
}
