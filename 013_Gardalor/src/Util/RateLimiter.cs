using System;

/// <summary>
/// Interval checks on Environment.TickCount values (milliseconds, wrapping): whether a period has passed
/// since a stored tick, and the ref forms that also move the stored tick to now when it has.
/// </summary>
public static class RateLimiter
{
    /// <summary>True when at least <paramref name="intervalMs"/> have passed since <paramref name="lastTick"/>.</summary>
    public static bool HasTimePassed(int lastTick, int intervalMs)
    {
        return unchecked(Environment.TickCount - lastTick) >= intervalMs;
    }

    public static bool HasElapsed(int lastTick, int intervalMs)
    {
        return HasTimePassed(lastTick, intervalMs);
    }

    /// <summary>When the interval has passed, stores the current tick and returns true; else returns false.</summary>
    public static bool Touch(ref int lastTick, int intervalMs)
    {
        if (!HasTimePassed(lastTick, intervalMs))
            return false;
        lastTick = Environment.TickCount;
        return true;
    }

    public static bool TryEnter(ref int lastTick, int intervalMs)
    {
        return Touch(ref lastTick, intervalMs);
    }

    public static bool WaitTimeout(ref int lastTick, int intervalMs)
    {
        return Touch(ref lastTick, intervalMs);
    }
}
