/// <summary>
/// Reports a capacity and tries to acquire or release an int amount, returning success.
/// </summary>
internal interface IResourceLimiter
    {
        int GetCapacity();
        bool TryAcquire(int p0);
        bool TryRelease(int p0);
    }
