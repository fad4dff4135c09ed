/*
 * Shared timeouts in milliseconds, held as doubles: 30 seconds default and 5 seconds short.
 */
using Gardalor.Config;

internal static class Timeouts
    {
        public const double DefaultTimeoutMs = 30000;
        public const double ShortTimeoutMs = 5000;

    }
