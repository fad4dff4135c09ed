/*
 * An empty serializable event type; all its data comes from RawEvent.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace AutoZoom
{
    [Serializable]
    public class AutoZoomEvent : RawEvent
    {

    }
}
