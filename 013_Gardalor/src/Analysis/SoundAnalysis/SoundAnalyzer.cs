using System;
using Gardalor.DecodingSystem;

namespace Gardalor.Analysis.SoundAnalysis
{
    /// <summary>The scale of the sound levels: the 16-bit PCM samples that the decoding service hands.</summary>
    public static class SoundDetectorData
    {
        /// <summary>The full scale: the greatest magnitude of a 16-bit sample.</summary>
        public const double MaxValue = 32768;
    }

    /// <summary>Measures the decoded sound frames.</summary>
    public static class SoundAnalyzer
    {
        /// <summary>The greatest magnitude of the frame's samples (0 for no frame or no samples).</summary>
        public static double GetMaxAbsAmpl(IRawSoundFrame frame)
        {
            int max = 0;
            if (frame?.Samples == null)
                return max;
            foreach (short sample in frame.Samples)
                max = Math.Max(max, Math.Abs((int)sample));
            return max;
        }
    }
}
