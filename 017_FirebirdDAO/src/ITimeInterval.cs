/*
 * Read-only time span with a start DateTime and an end DateTime.
 */
using System;

internal interface ITimeInterval
{
    DateTime StartTime { get; }

    DateTime EndTime { get; }
}
