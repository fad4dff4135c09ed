/*
 * Names three expert modes for motion detection, numbered 0 to 2 in declaration order, so
 * reordering members changes their values.
 */
using System;
using Gardalor.Config;
using Newtonsoft.Json;

namespace ConfigStorage.Rest.Objects.Channels
{
    [Serializable]
    enum RestMotionDetectorExpertMode
    {
        DetectWithOptimizedRate,
        DetectWithOptimizedRateAndOnlyIFrames,
        DetectWithCustomDetectionFrameRate,
    }
}
