/// <summary>
/// Holds two timeouts in milliseconds: 30 000 as the default and 5 000 as the short one.
/// </summary>
static class DriveStateTimeouts{
    public const double DefaultTimeoutMs = 30d * 1000;
    public const double ShortTimeoutMs = 5d * 1000;
}
