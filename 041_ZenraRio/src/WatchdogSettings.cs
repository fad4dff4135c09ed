/// <summary>
/// Holds watchdog timing values: a timeout in milliseconds, a retry count and a reconnect delay in
/// milliseconds, all settable after construction with no validation. CreateDefault gives a 10000 ms
/// timeout, 3 retries and a 10000 ms reconnect delay.
/// </summary>
internal class WatchdogSettings
{
    private int _timeoutMs;
    private int _retryCount;
    private int _reconnectDelayMs;

    public int TimeoutMs
    {
        get { return _timeoutMs; }
        set { _timeoutMs = value; }
    }

    public int RetryCount
    {
        get { return _retryCount; }
        set { _retryCount = value; }
    }

    public int ReconnectDelayMs
    {
        get { return _reconnectDelayMs; }
        set { _reconnectDelayMs = value; }
    }

    public WatchdogSettings(int timeoutMs, int retryCount, int reconnectDelayMs)
    {
        TimeoutMs = timeoutMs;
        RetryCount = retryCount;
        ReconnectDelayMs = reconnectDelayMs;
    }

    public static WatchdogSettings CreateDefault()
    {
        return new WatchdogSettings(10000, 3, 10000);
    }
}
