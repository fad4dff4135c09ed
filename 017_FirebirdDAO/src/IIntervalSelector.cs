/*
 * Picks an ITimeInterval from a list for a frame time and a writing time, and returns a bool for
 * success.
 */
using System;
using System.Collections.Generic;

internal interface IIntervalSelector
{
    bool TryFindInterval( List<ITimeInterval> frameRanges, DateTime frameTime, double writingTime, out ITimeInterval callback );
}
