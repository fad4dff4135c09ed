/*
 * Defines four serializable event types that a detector raises to report smoke or fire in a region
 * of the image. The alarm events carry only a rectangle, while the visualisator events also carry
 * a DetectorState through SmokeFireBaseEvent. Each type returns a fixed text description keyed by
 * its own identifier on SmokeFireDetector, so one event type always maps to one description.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;
using Localization.Strings.Plugins;


namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// The fixed Guid pairs with [Serializable] to give this event type a stable identity, and each
    /// of the four event types here has a distinct one.
    /// </summary>
    [Serializable, Guid("C5310665-B5B8-46D5-9F99-0086B7A8228B")]
    public class SmokeAlarmEvent : RectContainingEvent
    {
        /// <summary>
        /// The parameterless constructor leaves the rectangle empty (all zero).
        /// </summary>
        public SmokeAlarmEvent() { }

        public SmokeAlarmEvent(Rect rect) { Rect = rect; }

        /// <summary>
        /// The description is the localized event name, the same for every client.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(SmokeFireDetector.SmokeAlarmEventId);
        }
    }

    [Serializable, Guid("7E1576CC-03AB-4D8A-92EA-210B696F02A7")]
    public class SmokeVisualisatorEvent : SmokeFireBaseEvent
    {
        public SmokeVisualisatorEvent() { }

        /// <summary>
        /// Rect and state are handed to SmokeFireBaseEvent to store, and this class adds no fields
        /// of its own.
        /// </summary>
        public SmokeVisualisatorEvent(Rect rect, DetectorState state) : base(rect, state) { }

        /// <summary>
        /// The converter is ignored, and the rectangle and state do not change the description
        /// text.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(SmokeFireDetector.SmokeVisualisatorEventId);
        }
    }

    [Serializable, Guid("617477CB-101F-4202-8F40-682B4DBECD28")]
    public class FireAlarmEvent : RectContainingEvent
    {
        public FireAlarmEvent() { }

        public FireAlarmEvent(Rect rect) { Rect = rect; }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(SmokeFireDetector.FireAlarmEventId);
        }
    }

    [Serializable, Guid("1526BD3C-6EA4-4AD3-97A1-EBD13CB2D105")]
    public class FireVisualisatorEvent : SmokeFireBaseEvent
    {
        public FireVisualisatorEvent() { }

        public FireVisualisatorEvent(Rect rect, DetectorState state) : base(rect, state) { }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(SmokeFireDetector.FireVisualisatorEventId);
        }
    }
}
