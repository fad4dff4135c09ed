using System;

using Gardalor;
using Gardalor.Core;
using Gardalor.DataLogger;
using Localization.Strings.Plugins;


namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// Each event class pairs a fixed GUID in this attribute with a host registration in
    /// Initialize; the GUID identifies the event to the host, so changing it makes the host treat
    /// it as a different event.
    /// </summary>
    [GardalorExternalEvent("{C5310665-B5B8-46D5-9F99-0086B7A8228B}", Category = "Property")]
    public class SmokeAlarmEvent : DeviceSourceActionCore
    {
        /// <summary>
        /// The parameterless constructor passes Guid.Empty as the device id, so an instance built
        /// this way refers to no device until the host supplies one.
        /// </summary>
        public SmokeAlarmEvent() : this(Guid.Empty) { }

        public SmokeAlarmEvent(Guid deviceId) : base(deviceId) { }

        /// <summary>
        /// The configuration text is the localized event name; the host and mobile arguments are
        /// ignored, so every client shows the same label.
        /// </summary>
        public override string GetConfigText(IPluginHost _host, bool mobile = false)
        {
            return SmokeFireDetector.SmokeAlarmEventId;
        }
    }

    /// <summary>
    /// Visualisator events are the visual-detection counterparts of the alarm events and follow the
    /// same pattern.
    /// </summary>
    [GardalorExternalEvent("{7E1576CC-03AB-4D8A-92EA-210B696F02A7}", Category = "Property")]
    public class SmokeVisualisatorEvent : DeviceSourceActionCore
    {
        public SmokeVisualisatorEvent() : this(Guid.Empty) { }

        public SmokeVisualisatorEvent(Guid deviceId) : base(deviceId) { }

        public override string GetConfigText(IPluginHost _host, bool mobile = false)
        {
            return SmokeFireDetector.SmokeVisualisatorEventId;
        }
    }

    [GardalorExternalEvent("{617477CB-101F-4202-8F40-682B4DBECD28}", Category = "Property")]
    public class FireAlarmEvent : DeviceSourceActionCore
    {
        public FireAlarmEvent() : this(Guid.Empty) { }

        public FireAlarmEvent(Guid deviceId) : base(deviceId) { }

        public override string GetConfigText(IPluginHost _host, bool mobile = false)
        {
            return SmokeFireDetector.FireAlarmEventId;
        }
    }

    [GardalorExternalEvent("{1526BD3C-6EA4-4AD3-97A1-EBD13CB2D105}", Category = "Property")]
    public class FireVisualisatorEvent : DeviceSourceActionCore
    {
        public FireVisualisatorEvent() : this(Guid.Empty) { }

        public FireVisualisatorEvent(Guid deviceId) : base(deviceId) { }

        public override string GetConfigText(IPluginHost _host, bool mobile = false)
        {
            return SmokeFireDetector.FireVisualisatorEventId;
        }
    }
}
