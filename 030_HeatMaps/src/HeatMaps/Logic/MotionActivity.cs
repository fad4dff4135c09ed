/*
 * A row-major grid: cell (x, y) is Field[y * Width + x].
 */
using System;

namespace HeatMaps.Logic
{
    public class MotionActivity<T>
    {
        public T[] Field;
        public Int32 Width;
        public Int32 Height;
        public Int32 Period;
    }
}
