using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.Analysis;

namespace CrowdCounter.Common
{
    /// <summary>
    /// How a detector takes the people in a zone from the moving pixels.
    /// </summary>
    [Serializable]
    public enum CrowdCounterMode
    {
        /// <summary>Every moving pixel inside a zone's box counts, weighted by the perspective.</summary>
        FullPixelsInBoxDetect
    }

    /// <summary>
    /// One counting zone: a box in fractions of the frame, with the counts above which a notice and an alarm are raised.
    /// </summary>
    [Serializable]
    public class DetectZoneDef
    {
        public string Name { get; set; }

        /// <summary>The zone in fractions of the frame (0..1).</summary>
        public Rect Zone { get; set; }

        /// <summary>Above this count the zone raises a notice.</summary>
        public int CntMed { get; set; }

        /// <summary>Above this count the zone raises an alarm.</summary>
        public int CntMax { get; set; }
    }

    /// <summary>
    /// Channel settings of the crowd counter, as the analyst gets them (binary form of the plug-in settings).
    /// </summary>
    [Serializable]
    public class CrowdCounterSettings
    {
        public List<DetectZoneDef> DetectionAreas { get; set; } = new List<DetectZoneDef>();

        public CrowdCounterMode Mode { get; set; }

        /// <summary>The channel's perspective (person heights at two places of the frame); null when none is set.</summary>
        public PerspectiveSettings PerspectiveSettings { get; set; }

        /// <summary>One zone over the whole frame.</summary>
        public static CrowdCounterSettings DefaultSettings()
        {
            return new CrowdCounterSettings
            {
                Mode = CrowdCounterMode.FullPixelsInBoxDetect,
                DetectionAreas = new List<DetectZoneDef>
                {
                    new DetectZoneDef { Name = "1", Zone = new Rect(0, 0, 1, 1), CntMed = 10, CntMax = 20 }
                }
            };
        }
    }
}
