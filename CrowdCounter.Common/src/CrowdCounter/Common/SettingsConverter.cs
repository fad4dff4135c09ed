using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CrowdCounter.Common
{
    /// <summary>
    /// The crowd counter's settings in the text form that the server's configuration keeps (plain fields only).
    /// </summary>
    public class CrowdCounterSettingsSerialized
    {
        public CrowdCounterMode Mode { get; set; }

        public List<DetectZoneSerialized> Zones { get; set; }
    }

    public class DetectZoneSerialized
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int CntMed { get; set; }
        public int CntMax { get; set; }
    }

    public static class SettingsConverter
    {
        /// <summary>
        /// The configuration's text form to the settings the analyst reads; null when there is nothing to convert.
        /// </summary>
        public static CrowdCounterSettings Server2Common(CrowdCounterSettingsSerialized serialized)
        {
            if (serialized?.Zones == null)
                return null;
            return new CrowdCounterSettings
            {
                Mode = serialized.Mode,
                DetectionAreas = serialized.Zones.Select(z => new DetectZoneDef
                {
                    Name = z.Name,
                    Zone = new Rect(z.X, z.Y, z.Width, z.Height),
                    CntMed = z.CntMed,
                    CntMax = z.CntMax
                }).ToList()
            };
        }
    }
}
