namespace ActivityMonitoring.Common
{
    /// <summary>
    /// State of a monitored zone: motion in the current frame, no motion for less than the zone's
    /// inactivity time, or no motion for longer (the alarm state).
    /// </summary>
    public enum Activity
    {
        NotActive = 0,
        Active = 1,
        WaitingForInactivity = 2
    }
}
