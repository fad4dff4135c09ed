/*
 * Disposable data that can make a further reference through CreateReferencedCopy.
 */
using System;

namespace Gardalor
{
    public interface IReferencedData : IDisposable
    {
        IReferencedData CreateReferencedCopy();
    }
}
