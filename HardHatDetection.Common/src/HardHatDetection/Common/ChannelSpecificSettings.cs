using System;
using System.Windows;
using Gardalor.Analysis;

namespace HardHatDetection.Common
{
    /// <summary>
    /// Channel settings of the hard-hat detector: the size of the smallest and of the largest person, each a box in
    /// fractions of the frame drawn where such a person stands (its height and its top are used), and the zone of the
    /// frame that is searched (Map: 1 searched, 0 not).
    /// </summary>
    [Serializable]
    public class ChannelSpecificSettings
    {
        public const int ZoneColumns = 32;
        public const int ZoneRows = 24;

        public Rect MinObjectSize { get; set; }

        public Rect MaxObjectSize { get; set; }

        [NonSerialized]
        private MDZone zone;

        /// <summary>The zone's map is what is kept when the settings are stored.</summary>
        private byte[,] zoneMap;

        public MDZone Zone
        {
            get
            {
                if (zone == null && zoneMap != null)
                    zone = new MDZone { Map = zoneMap };
                return zone;
            }
            set
            {
                zone = value;
                zoneMap = value?.Map;
            }
        }

        public ChannelSpecificSettings()
        {
        }

        public ChannelSpecificSettings(ChannelSpecificSettings other)
        {
            MinObjectSize = other.MinObjectSize;
            MaxObjectSize = other.MaxObjectSize;
            Zone = new MDZone { Map = (byte[,])other.Zone.Map.Clone() };
        }

        /// <summary>People from a fifth to four fifths of the frame high; the whole frame searched.</summary>
        public static ChannelSpecificSettings GetDefaultSettings()
        {
            var map = new byte[ZoneRows, ZoneColumns];
            for (int y = 0; y < ZoneRows; y++)
                for (int x = 0; x < ZoneColumns; x++)
                    map[y, x] = 1;
            return new ChannelSpecificSettings
            {
                MinObjectSize = new Rect(0.45, 0.1, 0.1, 0.2),
                MaxObjectSize = new Rect(0.35, 0.1, 0.3, 0.8),
                Zone = new MDZone { Map = map }
            };
        }
    }
}
