/*
 * AAC audio profile numbers from 1 to 4; the default value 0 matches no member.
 */
using System;


namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public enum AACProfile
    {
        MAIN = 1,
        LC = 2,
        SSR = 3,
        LTP = 4,
    }
}
