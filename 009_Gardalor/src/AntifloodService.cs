using System;
using System.Collections.Generic;

/// <summary>
/// Guards the server against password guessing: failures are counted per client address, and a client with
/// MaxFailures failures within FailureWindow is banned for BanTime. A ban ends by itself.
/// </summary>
public class AntifloodService
{
    public const int MaxFailures = 5;
    public static readonly TimeSpan FailureWindow = TimeSpan.FromMinutes(1);
    public static readonly TimeSpan BanTime = TimeSpan.FromMinutes(1);

    private readonly object _sync = new object();
    private readonly Dictionary<string, List<DateTime>> _failures = new Dictionary<string, List<DateTime>>();
    private readonly Dictionary<string, DateTime> _bannedUntil = new Dictionary<string, DateTime>();
    private readonly Func<DateTime> _now;

    public AntifloodService()
        : this(() => DateTime.UtcNow)
    {
    }

    public AntifloodService(Func<DateTime> now)
    {
        _now = now;
    }

    public void RegisterFailure(string address, string reason)
    {
        lock (_sync)
        {
            var now = _now();
            List<DateTime> times;
            if (!_failures.TryGetValue(address, out times))
                _failures[address] = times = new List<DateTime>();
            times.RemoveAll(t => now - t > FailureWindow);
            times.Add(now);
            if (times.Count >= MaxFailures)
            {
                _bannedUntil[address] = now + BanTime;
                times.Clear();
                Logger.LogInfo(string.Format("Client {0} is banned for {1} ({2})", address, BanTime, reason));
            }
        }
    }

    public bool IsBanned(string address)
    {
        lock (_sync)
        {
            DateTime until;
            if (!_bannedUntil.TryGetValue(address, out until))
                return false;
            if (_now() < until)
                return true;
            _bannedUntil.Remove(address);
            return false;
        }
    }
}
