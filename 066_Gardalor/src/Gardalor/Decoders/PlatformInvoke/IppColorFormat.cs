/*
 * Colour and surface format codes with explicit values, running contiguously from -1 for NONE to
 * 23.
 */
namespace Gardalor.Decoders.PlatformInvoke
{
    public enum IppColorFormat
    {
        /// <summary>
        /// NONE is negative, so default(IppColorFormat), which is 0, means YV12 rather than NONE.
        /// </summary>
        NONE = -1,
        YV12 = 0,
        NV12 = 1,
        YUY2 = 2,
        UYVY = 3,
        YUV411 = 4,
        YUV420 = 5,
        YUV422 = 6,
        YUV444 = 7,
        YUV_VC1 = 8,
        Y411 = 9,
        Y41P = 10,
        RGB32 = 11,
        RGB24 = 12,
        RGB565 = 13,
        RGB555 = 14,
        RGB444 = 15,
        GRAY = 16,
        YUV420A = 17,
        YUV422A = 18,
        YUV444A = 19,
        YVU9 = 20,
        GRAYA = 21,
        D3D_SURFACE = 22,
        LVA_SURFACE = 23
    }
}
