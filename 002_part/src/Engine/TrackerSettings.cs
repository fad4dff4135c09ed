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

/// <summary>What an alert of the tracker watches for.</summary>
[Serializable]
public enum AlertType
{
    PeopleCounting,

    /// <summary>The name that the config storage's REST mapper gives the people-counting alert.</summary>
    PeopleCounter = PeopleCounting
}

/// <summary>How the people are counted: by the flow across the line, by the tracker's objects, or by edges.</summary>
[Serializable]
public enum PeopleCountingMethod
{
    FlowSmart,
    IntDet,
    Edge,

    /// <summary>One person at a time crosses the line.</summary>
    SinglePeopleInChannel,

    /// <summary>The crossings are told apart by entry and exit signs.</summary>
    EntryAndExitSigns,

    /// <summary>No people counting (the configurator's check of a tracker's alert).</summary>
    None
}

/// <summary>Which way across the counting line is entering: the line's first direction, or the other one.</summary>
[Serializable]
public enum Direction
{
    Direct,
    Inverse
}

[Serializable]
public class AlertSettings
{
    public bool UseOpticalFlow;

    public AlertType Type;

    public PeopleCountingMethod PCMethod;

    /// <summary>The alert still holds the people counter's deprecated settings (the configurator warns before applying).</summary>
    public bool PCUsingDeprecatedSettings;

    /// <summary>The counting line's two ends, in fractions of the frame.</summary>
    public List<System.Windows.Point> Points = new List<System.Windows.Point>();

    /// <summary>A person's box, in fractions of the frame.</summary>
    public double ObjWidth_PC = 0.1;
    public double ObjHeight_PC = 0.2;

    /// <summary>Crossing in the line's first direction is entering (else leaving).</summary>
    public bool IsFirstDirectionEnter_PeopleCounting = true;

    /// <summary>IsFirstDirectionEnter_PeopleCounting as a direction: Inverse when crossing in the first direction is leaving.</summary>
    public Direction Direction
    {
        get { return IsFirstDirectionEnter_PeopleCounting ? Direction.Direct : Direction.Inverse; }
        set { IsFirstDirectionEnter_PeopleCounting = value == Direction.Direct; }
    }

    public bool FullFrameOpticalFlow;

    public double OFSensitivity = 0.5;

    public AlertSettings()
    {
    }

    /// <summary>A people-counting alert counts by the flow across its line.</summary>
    public AlertSettings(AlertType type)
    {
        Type = type;
        UseOpticalFlow = type == AlertType.PeopleCounting;
    }

    public AlertSettings Clone()
    {
        var clone = (AlertSettings)MemberwiseClone();
        clone.Points = new List<System.Windows.Point>(Points);
        return clone;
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
