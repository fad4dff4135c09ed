/*
 * A native memory block as pointer and length, sub-sliced by offset.
 */
using System;

namespace Gardalor
{
    public interface IUnsafeBytes : IReferencedData
    {
        IntPtr Ptr { get; }
        int Length { get; }

        IUnsafeBytes CreateSubBytes(int offset);
    }
}
