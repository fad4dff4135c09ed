using System;
using System.Runtime.InteropServices;

/// <summary>
/// Timeouts measured between two times (DateTime) or from a tick (Environment.TickCount, which wraps:
/// ticks are compared by their unchecked difference), and whether the user of this machine is idle.
/// Where a clock went back, <c>clockBackExpires</c> says whether that counts as a timeout run out.
/// </summary>
public static class TimeHelper
{
    public static bool CheckTimeoutExpired(DateTime now, DateTime start, double timeoutMs, bool clockBackExpires)
    {
        double elapsed = (now - start).TotalMilliseconds;
        if (elapsed < 0)
            return clockBackExpires;
        return elapsed > timeoutMs;
    }

    public static bool IsTimeElapsed(DateTime now, DateTime start, int timeoutMs, bool clockBackExpires)
    {
        return CheckTimeoutExpired(now, start, timeoutMs, clockBackExpires);
    }

    /// <summary>
    /// True when no tick is kept yet or the timeout from it has run out; then the tick becomes now.
    /// </summary>
    public static bool IsTimeElapsed(ref int? lastTick, double timeoutMs, bool clockBackExpires)
    {
        int now = Environment.TickCount;
        if (lastTick.HasValue)
        {
            int elapsed = unchecked(now - lastTick.Value);
            if (elapsed < 0 ? !clockBackExpires : elapsed <= timeoutMs)
                return false;
        }
        lastTick = now;
        return true;
    }

    /// <summary>
    /// True when the user has given no input for at least <paramref name="minIdleMs"/>.
    /// <paramref name="idleStartTick"/> keeps the tick since which the user is idle (0: not known yet)
    /// from call to call; each input moves it on. Without a desktop (no user32) nobody gives input, and
    /// the idle time counts from the first call.
    /// </summary>
    public static bool IsUserInactive(ref int idleStartTick, int minIdleMs)
    {
        int now = Environment.TickCount;
        int? lastInput = GetLastInputTick();
        if (idleStartTick == 0 || (lastInput.HasValue && unchecked(lastInput.Value - idleStartTick) > 0))
            idleStartTick = lastInput ?? now;
        return unchecked(now - idleStartTick) >= minIdleMs;
    }

    /// <summary>
    /// True while the session of <paramref name="sessionMs"/> that began at tick
    /// <paramref name="sessionStartTick"/> lasts; 0 means no session began.
    /// </summary>
    public static bool IsInActivitySession(int sessionStartTick, double sessionMs)
    {
        if (sessionStartTick == 0)
            return false;
        return unchecked(Environment.TickCount - sessionStartTick) < sessionMs;
    }

    private static bool _noLastInputInfo;

    private static int? GetLastInputTick()
    {
        if (_noLastInputInfo)
            return null;
        try
        {
            var info = new LastInputInfo { cbSize = (uint)Marshal.SizeOf(typeof(LastInputInfo)) };
            if (GetLastInputInfo(ref info))
                return unchecked((int)info.dwTime);
        }
        catch (DllNotFoundException)
        {
            _noLastInputInfo = true;
        }
        catch (EntryPointNotFoundException)
        {
            _noLastInputInfo = true;
        }
        return null;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct LastInputInfo
    {
        public uint cbSize;
        public uint dwTime;
    }

    [DllImport("user32.dll")]
    private static extern bool GetLastInputInfo(ref LastInputInfo plii);
}
