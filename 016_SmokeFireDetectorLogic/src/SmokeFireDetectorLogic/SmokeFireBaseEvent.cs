using System;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// A smoke or fire area to show on the live video: its rectangle in fractions of the frame and the detector's
    /// state.
    /// </summary>
    [Serializable]
    public abstract class SmokeFireBaseEvent : RectContainingEvent
    {
        [EventFieldSaveableOrScenariesUsable(4, false)]
        public DetectorState State;

        protected SmokeFireBaseEvent() { }

        protected SmokeFireBaseEvent(Rect rect, DetectorState state)
        {
            Rect = rect;
            State = state;
        }
    }
}
