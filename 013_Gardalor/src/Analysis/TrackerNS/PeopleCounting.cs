namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// DON'T USE! PeopleCountingVariant need for backward compatibility!
    /// </summary>
    [System.Obsolete("DON'T USE! PeopleCountingVariant need for backward compatibility!")]
    [System.Serializable]
    public enum PeopleCountingVariant
    {
        /// <summary>
        /// The Description values are localization keys.
        /// </summary>
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.EnteringExiting")]
        InOut,
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Entering")]
        InOnly,
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Exiting")]
        OutOnly
    }


    /// <summary>
    /// DON'T USE! PeopleCountingReportPeriodDuration need for backward compatibility!
    /// </summary>
    [System.Obsolete("DON'T USE! PeopleCountingReportPeriodDuration need for backward compatibility!")]
    [System.Serializable]
    public enum PeopleCountingReportPeriodDuration
    {
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Minute")]
        Minute,
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Hour")]
        Hour,
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Day")]
        Day,
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Week")]
        Week,
        [System.ComponentModel.Description("GUI.Tracker.MainWindowPC.Mounth")]
        Month,
        /// <summary>No period (the settings windows leave it out of their lists).</summary>
        None,
    }
}
