using System;

namespace Gardalor.RealTimeFrameProviding
{
    public static class EventTypeChecker
    {
        /// <summary>Whether events of the type are kept in the special events log (EventSaveable Special or SpecialAndUnifiedLog).</summary>
        public static bool IsSpecialEventType(Type eventType)
        {
            var saveable = (EventSaveable)Attribute.GetCustomAttribute(eventType, typeof(EventSaveable), true);
            return saveable != null && (saveable.SaveMode == EventSaveMode.Special || saveable.SaveMode == EventSaveMode.SpecialAndUnifiedLog);
        }
    }
}
