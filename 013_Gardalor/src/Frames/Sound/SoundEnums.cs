/*
 * AAC profiles numbered from 1, and bit order with little-endian as zero.
 */
namespace Gardalor.Frames.Sound
{
    [System.Serializable]
    public enum AACProfile
    {
        MAIN = 1,
        LC = 2,
        SSR = 3,
        LTP = 4
    }

    public enum GBitOrder
    {
        LittleEndian = 0,
        BigEndian = 1
    }
}
