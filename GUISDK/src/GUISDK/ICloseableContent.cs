using System;

namespace GUISDK
{
    /// <summary>The content of a window that releases what it holds when its window closes (written from its callers).</summary>
    public interface ICloseableContent : IDisposable
    {
    }
}
