/*
 * Combinable pixel format flags; BGR24 | GRAY gives 5.
 */
using System;

namespace Gardalor.Analysis
{
    [Flags]
    public enum VAPixelFormat
    {
        BGR24 = 0x0001,
        BGRA32 = 0x0002,
        GRAY = 0x0004,
    }
}
