/*
 * Builds tracking parameters from the settings: the weight grows with the log of the alarm time
 * and is then divided by the alarm minutes, while the threshold falls as sensitivity rises and
 * defaults to 20. For example, a 1-minute alarm gives 3 * ln 2 = 2.08, and Weight = (int)(10 *
 * 2.08 / 1) = 20.
 */
using AbandonedObject.Common;
using System;

static class AlarmParamsBuilder
{
    public static TrackingParams CreateTrackingParams(AbandonedObjectSettings settigs)
    {
        double weight, threshold;
        var k = 3d;
        var log = Math.Log(settigs.AlarmTime.TotalMinutes + 1);
        weight = k * log;
        switch (settigs.Sensitivity)
        {
            case DetectionSensitivity.Lowest:
                threshold = 30;
                break;
            case DetectionSensitivity.Lowered:
                threshold = 25;
                break;
            case DetectionSensitivity.Normal:
                threshold = 20;
                break;
            case DetectionSensitivity.Improved:
                threshold = 15;
                break;
            case DetectionSensitivity.Best:
                threshold = 10;
                break;
            default:
                threshold = 20;
                break;
        }
        return new TrackingParams
        {
            Size = 10,
            Weight = (int)(10 * weight / settigs.AlarmTime.TotalMinutes),
            VarShiftSize = 5,
            Threshold = threshold,
            NotAbsThreshold = 0.7,
            MadColorThreshold = 0.001,
            NotAbsLess = 0.2
        };
    }
}
