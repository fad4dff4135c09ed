/*
 * Runs an asynchronous action once, at a due time given in UTC DateTime ticks, using a one-shot
 * Timer. Reschedule stores a new due time and re-arms the timer. OnTimer rechecks the stored due
 * time, so an early firing only re-arms, and a firing past the due time runs the action and then
 * disposes the runner.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal class ScheduledTaskRunner : IDisposable
{
    private readonly Func<Task> _action;
    private readonly Timer _timer;
    private volatile bool _disposed;
    private long _dueTimeTicks;

    public ScheduledTaskRunner(long dueTimeTicks, Func<Task> action)
    {
        _dueTimeTicks = dueTimeTicks;
        _action = action;
        long delay = GetMillisecondsUntil(dueTimeTicks);
        _timer = new Timer(OnTimer, null, delay, Timeout.Infinite);
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        _timer.Dispose();
    }

    public void Reschedule(long dueTimeTicks)
    {
        // Interlocked keeps the 64-bit write atomic with respect to the read in OnTimer.
        Interlocked.Exchange(ref _dueTimeTicks, dueTimeTicks);
        long delay = GetMillisecondsUntil(dueTimeTicks);
        _timer.Change(delay, Timeout.Infinite);
    }

    private static long GetMillisecondsUntil(long dueTimeTicks)
    {
        long nowTicks = DateTime.UtcNow.Ticks;
        TimeSpan remaining = TimeSpan.FromTicks(dueTimeTicks - nowTicks);
        // The remaining time is truncated to whole milliseconds and clamped at zero. For example,
        // a due time 1.5 ms ago gives 0, and one 2.7 ms ahead gives 2.
        return Math.Max(0L, (long) remaining.TotalMilliseconds);
    }

    private async void OnTimer(object state)
    {
        if (_disposed)
        {
            return;
        }

        try
        {
            DateTime now = DateTime.UtcNow;
            long nowTicks = now.Ticks;
            long dueTimeTicks = Interlocked.Read(ref _dueTimeTicks);
            // A firing at or before the due time, such as one armed before Reschedule moved the
            // time later, just waits out the remainder.
            if (nowTicks > dueTimeTicks)
            {
                await _action();
                Dispose();
            }
            else
            {
                long delay = GetMillisecondsUntil(dueTimeTicks);
                _timer.Change(delay, Timeout.Infinite);
            }
        }
        catch (Exception ex)
        {
            OnvifLog.LogInfoException(ex, "Delayed operation could not be executed");
        }
    }
}
