using System;
using System.Collections.Generic;

namespace AutoVPRSPlugin
{
    /// <summary>
    /// The settings of a plate analyst (its channel's and the car database's), missing from the repository and
    /// written from its callers in 052 and 029.
    /// </summary>
    [Serializable]
    public class Settings
    {
        public ChannelSettings ChannelSettings { get; set; }

        public GeneralSettings GeneralSettings { get; set; }

        public bool IsEnabled { get; set; }
    }

    /// <summary>The settings with the countries that the server's engine may read, as the server answers the client.</summary>
    [Serializable]
    public class SettingsWithAllowedCountries : Settings
    {
        public List<CalvaraCountry> AllAllowedCountries { get; set; }
    }
}
