/*
 * Immutable in and out counts for one time slot. The backing fields are hidden from the debugger,
 * so only the properties appear when inspecting an instance.
 */
using System;
using System.Diagnostics;

internal sealed class TimeSlotCounts
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly DateTime _start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly DateTime _end;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly long _inCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly long _outCount;

    public DateTime Start => _start;

    public DateTime End => _end;

    public long InCount => _inCount;

    public long OutCount => _outCount;

    /// <summary>
    /// Creates an empty slot that ends at the given time. The start is DateTime.MinValue and both
    /// counts are zero.
    /// </summary>
    public TimeSlotCounts(DateTime end)
    {
        _start = DateTime.MinValue;
        _end = end;
        _inCount = 0L;
        _outCount = 0L;
    }

    public TimeSlotCounts(DateTime start, DateTime end, long inCount, long outCount)
    {
        _start = start;
        _end = end;
        _inCount = inCount;
        _outCount = outCount;
    }
}
