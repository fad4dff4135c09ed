/*
 * Disposable provider that opens ITimeLimitScope objects for a count and a time.
 */
using System;

internal interface ITimeRangeProvider : IDisposable
{
    ITimeLimitScope BeginScope( int count, double time );
}
