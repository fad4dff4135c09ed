/*
 * MPEG-4 P-frame that adds nothing to its MPEG-4 base frame.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
        [Serializable]
        public class RawMPEG4_P_Frame : RawMPEG4_Frame
        {
            public RawMPEG4_P_Frame()
                : base()
            {
            }
        }
}
