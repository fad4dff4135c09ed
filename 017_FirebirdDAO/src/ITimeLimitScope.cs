/*
 * Disposable scope whose end time is set with an optional DateTime.
 */
using System;

internal interface ITimeLimitScope : IDisposable
{
    void SetTimeLimit( DateTime? end );
}
