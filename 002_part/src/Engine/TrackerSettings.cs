using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Settings of a tracker channel: its alerts.
/// </summary>
[Serializable]
public class ChannelSettings
{
    public List<AlertSettings> Alerts = new List<AlertSettings>();

    public ChannelSettings Clone()
    {
        return new ChannelSettings { Alerts = Alerts.Select(a => a.Clone()).ToList() };
    }

    /// <summary>
    /// The flow people counter runs when an alert counts by optical flow.
    /// </summary>
    public static bool NeedFlowPeopleCounter(ChannelSettings settings)
    {
        return settings?.Alerts != null && settings.Alerts.Any(a => a.UseOpticalFlow);
    }
}

[Serializable]
public class AlertSettings
{
    public bool UseOpticalFlow;

    public AlertSettings Clone()
    {
        return (AlertSettings)MemberwiseClone();
    }
}

/// <summary>
/// Settings of the tracker module, shared by its channels.
/// </summary>
[Serializable]
public class GeneralSettings
{
    public GeneralSettings Clone()
    {
        return (GeneralSettings)MemberwiseClone();
    }
}
