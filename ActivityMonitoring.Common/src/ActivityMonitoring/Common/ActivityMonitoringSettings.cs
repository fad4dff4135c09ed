using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ActivityMonitoring.Common
{
    /// <summary>
    /// Channel settings of the activity-monitoring analyst: the zones it watches.
    /// </summary>
    [Serializable]
    public class ActivityMonitoringSettings
    {
        /// <summary>Inactivity time of the zone that new settings start with.</summary>
        public static readonly TimeSpan DefaultInactiveTime = TimeSpan.FromMinutes(5);

        public ActivityMonitoringSettings()
        {
            MonitoringZones = new List<MonitoringZone>();
        }

        /// <summary>A copy whose zones are copies too, so that editing it leaves the source as it was.</summary>
        public ActivityMonitoringSettings(ActivityMonitoringSettings source)
        {
            MonitoringZones = source.MonitoringZones.Select(zone => zone.Clone()).ToList();
        }

        public List<MonitoringZone> MonitoringZones { get; set; }

        /// <summary>One zone over the whole picture.</summary>
        public static ActivityMonitoringSettings DefaultSettings()
        {
            var settings = new ActivityMonitoringSettings();
            settings.MonitoringZones.Add(new MonitoringZone
            {
                Name = Localization.Strings.CallevelGorizontSDK.ZoneDefaultName + " " + 1.ToString(CultureInfo.InvariantCulture),
                InactiveTime = DefaultInactiveTime
            });
            return settings;
        }
    }
}
