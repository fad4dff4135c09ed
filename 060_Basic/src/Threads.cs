using System;
using System.Diagnostics;
using System.Threading;

/// <summary>Makes the library's worker threads: named background threads.</summary>
internal static class ThreadFactory
{
    public static Thread CreateThread(string name, ThreadStart start)
    {
        return new Thread(start) { Name = name, IsBackground = true };
    }

    public static Thread Create(string name, ParameterizedThreadStart start)
    {
        return new Thread(start) { Name = name, IsBackground = true };
    }
}

/// <summary>Ends a worker thread: wakes it from its waits, and aborts it when it does not end in time.</summary>
internal static class ThreadStopper
{
    private const int JoinTimeoutMs = 5000;

    public static void StopThread(Thread thread)
    {
        thread.Interrupt();
        if (!thread.Join(JoinTimeoutMs))
            thread.Abort();
    }
}

/// <summary>Random numbers shared by the library's threads.</summary>
internal static class RandomSource
{
    private static readonly Random Random = new Random();

    /// <summary>A number from min to max - 1.</summary>
    public static int NextInt(int min, int max)
    {
        lock (Random)
            return Random.Next(min, max);
    }
}

/// <summary>Measures a connection try against its retry interval; RetryStart starts a new try.</summary>
internal class RetryTimer
{
    private readonly Stopwatch _watch = Stopwatch.StartNew();
    private readonly int _intervalMs;

    public RetryTimer(int intervalMs)
    {
        _intervalMs = intervalMs;
    }

    public void RetryStart()
    {
        _watch.Restart();
    }
}

/// <summary>A flag that several threads read and set.</summary>
public class StateFlag
{
    private volatile bool _value;

    public StateFlag(bool value)
    {
        _value = value;
    }

    public bool Value
    {
        get { return _value; }
        set { _value = value; }
    }
}

/// <summary>Logs an owner that was dropped without being freed: its sentinel is collected undisposed.</summary>
internal sealed class LeaksSentinel : IDisposable
{
    private readonly string _owner;

    public LeaksSentinel(object owner)
    {
        _owner = owner.GetType().FullName;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    ~LeaksSentinel()
    {
        Logger.LogError(string.Format("{0} was not freed (FreeResources was not called)", _owner));
    }
}

/// <summary>Runs CGI commands on a camera for the detection helpers (their drivers call it).</summary>
public class CgiExecutor
{
    public CgiExecutor(bool keepAlive)
    {
        KeepAlive = keepAlive;
    }

    public bool KeepAlive { get; private set; }
}
