/*
 * Holds the start and end times of a motion interval together with one FrameInfo that is created
 * with the object and never replaced.
 */
#region Using Directives

using System;

using Dalledor.IPL.Primitives;

using JetBrains.Annotations;

using Recar2.Algorithms;

#endregion

namespace Recar2.Core
{
    /// <summary>Данные при движении</summary>
    internal class MotionData
    {
        public DateTime MotionStart = new DateTime();

        public DateTime MotionEnd = new DateTime();

        public readonly FrameInfo Frame = new FrameInfo();

        public MotionData()
        {
        }
    }
}
