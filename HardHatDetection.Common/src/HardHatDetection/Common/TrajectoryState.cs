using System;
using System.Windows;

namespace HardHatDetection.Common
{
    /// <summary>
    /// A tracked person as the client draws it: the last result, the last box in fractions of the frame, whether the
    /// track raised its alarm, and the number of frames since the alarm (0 before it).
    /// </summary>
    [Serializable]
    public class TrajectoryState
    {
        public TrajectoryState(DetectionResultType resultType, Rect lastNodeRect, bool alarm, int alarmFrameCount)
        {
            ResultType = resultType;
            LastNodeRect = lastNodeRect;
            Alarm = alarm;
            AlarmFrameCount = alarmFrameCount;
        }

        public DetectionResultType ResultType { get; }

        public Rect LastNodeRect { get; }

        public bool Alarm { get; }

        public int AlarmFrameCount { get; }
    }
}
