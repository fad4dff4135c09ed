 /*
  * Holds fixed tuning constants for tampering detection as compile-time values.
  */
 namespace Tampering.Detection {
    internal static class TamperingDetectionSettings {
        /// <summary>
        /// A 4 x 4 grid splits each frame into 16 blocks.
        /// </summary>
        public const int BlockColumns = 4;
        public const int BlockRows = 4;
        public const int HistogramBins = 16;
        /// <summary>
        /// The low and high thresholds differ by 0.2, the same amount as MinimumChange.
        /// </summary>
        public const float LowThreshold = 0.4f;
        public const float HighThreshold = 0.6f;
        public const float MinimumChange = 0.2f;
        public const int SampleSize = 32;
        public const float SensitivityFactor = 0.18f;
    }
}
