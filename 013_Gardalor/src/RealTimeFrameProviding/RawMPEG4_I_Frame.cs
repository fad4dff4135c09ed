/*
 * MPEG-4 I-frame with an extra SpecInitData byte array that stays null until it is set.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
        [Serializable]
        public class RawMPEG4_I_Frame : RawMPEG4_Frame
        {
            public byte[] SpecInitData;

            public RawMPEG4_I_Frame()
                : base()
            {
            }
        }
}
