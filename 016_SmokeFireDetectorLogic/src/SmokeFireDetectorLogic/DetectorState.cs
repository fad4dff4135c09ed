namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// State of a smoke or fire detector on a channel. The fire detector knows only NoSmoke and StrongSmoke
    /// (fire seen).
    /// </summary>
    public enum DetectorState
    {
        /// <summary>Nothing seen.</summary>
        NoSmoke,

        /// <summary>Possible smoke: shown, no alarm.</summary>
        WeakSmoke,

        /// <summary>Smoke (or fire) confirmed: entering this state raises the alarm.</summary>
        StrongSmoke
    }
}
