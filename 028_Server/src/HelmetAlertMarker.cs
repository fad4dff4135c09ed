using System;
using System.Collections.Generic;
using HardHatDetection.Common;

/// <summary>
/// Marks trackers whose recent samples show a person without a helmet
/// </summary>
internal sealed class HelmetAlertMarker
{
    public void MarkHelmetAlerts(IReadOnlyList<TrajectoryTracker> trackers)
    {
        foreach (var tracker in trackers)
        {
            // A tracker is flagged only if it shows no helmet and its active frame count is zero.
            tracker.IsActive = HasHardHat(tracker) && tracker.ActiveFrameCount == 0;
        }
    }

    private static bool HasHardHat(TrajectoryTracker tracker)
    {
        const int elementsSequence = 3;
        const int lastNumbersSequence = 13;

        var listSize = tracker.Samples.Count;
        if (listSize < elementsSequence)
        {
            // Fewer than 3 samples can never make a run of 3.
            return false;
        }

        var lastStatusCount = Math.Min(lastNumbersSequence, listSize);
        var consecutiveGreenCounter = 0;
        // Only the last 13 samples are scanned.
        for (var i = listSize - lastStatusCount; i < listSize; i++)
        {
            var currentState = tracker.Samples[i].ResultType;
            switch (currentState)
            {
                default:
                    // Any other result resets the run. Only the run still going at the newest
                    // sample counts, so an earlier run that was reset is lost.
                    consecutiveGreenCounter = 0;
                    break;
                case DetectionResultType.HumanWithoutHardHat:
                    consecutiveGreenCounter++;
                    break;
            }
        }

        return consecutiveGreenCounter >= elementsSequence;
    }
}
