/*
 * Holds settings for a wash command on one camera kind as a serializable WasherParameters subtype.
 * It stores the preset to move to before washing, an optional preset to return to afterwards, and
 * timings in milliseconds with preset defaults. Each property just reads and writes its field,
 * with no range checks.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class BewardWasherParameters : WasherParameters
    {
        private int _preWashPresetNumber;
        /// <summary>
        /// Null means no after-wash preset is set, while the pre-wash preset is a plain int that
        /// defaults to 0.
        /// </summary>
        private int? _afterWashPresetNumber;
        private int _startDelayMs = 2500;
        private int _durationMs = 4000;
        private int _repeatCount = 1;
        private int _repeatDelayMs = 1000;
        private int _wiperDurationMs = 8000;

        public int PreWashPresetNumber
        {
            get { return _preWashPresetNumber; }
            set { _preWashPresetNumber = value; }
        }

        public int? AfterWashPresetNumber
        {
            get
            {
                return _afterWashPresetNumber;
            }
            set { _afterWashPresetNumber = value; }
        }

        public int StartDelayMs
        {
            get { return _startDelayMs; }
            set { _startDelayMs = value; }
        }

        public int DurationMs
        {
            get { return _durationMs; }
            set { _durationMs = value; }
        }

        public int RepeatCount
        {
            get { return _repeatCount; }
            set { _repeatCount = value; }
        }

        public int RepeatDelayMs
        {
            get { return _repeatDelayMs; }
            set { _repeatDelayMs = value; }
        }

        public int WiperDurationMs
        {
            get { return _wiperDurationMs; }
            set { _wiperDurationMs = value; }
        }
    }
}
