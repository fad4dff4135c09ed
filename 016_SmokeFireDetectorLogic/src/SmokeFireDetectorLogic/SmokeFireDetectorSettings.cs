using System;

namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// Channel settings of the smoke and fire analyst: which detectors run, and how fire is decided.
    /// </summary>
    [Serializable]
    public class SmokeFireDetectorSettings
    {
        public bool DetectSmoke { get; set; }

        public bool DetectFire { get; set; }

        public FireLogicType FireLogicType { get; set; }

        /// <summary>Both detectors on, fire decided the normal way.</summary>
        public static SmokeFireDetectorSettings DefaultSettings()
        {
            return new SmokeFireDetectorSettings { DetectSmoke = true, DetectFire = true, FireLogicType = FireLogicType.Normal };
        }

        public SmokeFireDetectorSettings CreateCopy()
        {
            return (SmokeFireDetectorSettings)MemberwiseClone();
        }
    }
}
