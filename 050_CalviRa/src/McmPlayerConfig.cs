using System.Collections.Generic;

namespace CalviRa
{
    /// <summary>The MCM player's playback settings.</summary>
    internal static class McmPlayerConfig
    {
        /// <summary>The speeds that the player's viewers offer.</summary>
        public static List<double> PlaybackSpeedsList
        {
            get { return new List<double> { 0.25, 0.5, 1, 2, 4, 8, 16 }; }
        }
    }
}
