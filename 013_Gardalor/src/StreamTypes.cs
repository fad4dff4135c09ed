namespace Gardalor
{
    /// <summary>
    /// The numbers differ from StreamTypes (Main is 1 here and 0 there), so convert between the two
    /// enums by name, not by casting.
    /// </summary>
    public enum PreferableStreamTypes
    {
        Auto = 0,
        Main = 1,
        Alternative = 2,
        Optima = 3,
        // The names under which the configurator's viewers ask for the two streams.
        Primary = Main,
        Alt = Alternative,
        Secondary = Alternative
    }

    public enum StreamTypes
    {
        /// <summary>No stream is named (a PTZ command measured against no particular stream).</summary>
        Undefined = -1,

        Main = 0,
        Alternative = 1,

        /// <summary>The names that the configurator and the sub-stream parameters use.</summary>
        MainStream = Main,
        AlternativeStream = Alternative,
        Alt = Alternative,
        Secondary = Alternative,
        AltStream = Alternative
    }
}
