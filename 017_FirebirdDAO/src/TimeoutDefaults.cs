/// <summary>
/// Two timeout constants in milliseconds, as doubles: 30000 for long and 5000 for short.
/// </summary>
internal static class TimeoutDefaults
{
    public const double LongTimeoutMs = 30000d;

    public const double ShortTimeoutMs = 5000d;
}
