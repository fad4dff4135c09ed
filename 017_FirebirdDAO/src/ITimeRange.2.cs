/*
 * A span of time given by a start and an end timestamp.
 */
using System;

internal interface ITimeRange
{
    DateTime Start { get; }
    DateTime End { get; }
}
