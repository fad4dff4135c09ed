using System;
using System.Runtime.InteropServices;

namespace Gardalor.PlatformInvoke.FFmpeg
{
    /// <summary>FFmpeg's codec ids (AVCodecID) of the codecs that the decoders ask McLibav for.</summary>
    public enum FFmpegCodecId
    {
        CODEC_ID_MJPEG = 7,
        CODEC_ID_MPEG4 = 12,
        CODEC_ID_H264 = 27,
        CODEC_ID_HEVC = 173
    }

    /// <summary>FFmpeg's pixel formats (AVPixelFormat) that the decoders use.</summary>
    public enum FFmpegPixelFormat
    {
        PIX_FMT_NONE = -1,
        PIX_FMT_YUV420P = 0,
        PIX_FMT_BGR24 = 3,
        PIX_FMT_YUVJ420P = 12
    }

    /// <summary>FFmpeg's scaling algorithms (libswscale's SWS_* flags).</summary>
    [Flags]
    public enum SwsFlags
    {
        SWS_FAST_BILINEAR = 1,
        SWS_BILINEAR = 2,
        SWS_POINT = 0x10
    }

    /// <summary>Converts pictures between pixel formats and sizes with FFmpeg's libswscale.</summary>
    internal static class FFmpegInterop
    {
        private const string SwScale = "swscale";

        [DllImport(SwScale, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr sws_getContext(int srcW, int srcH, int srcFormat, int dstW, int dstH, int dstFormat, int flags, IntPtr srcFilter, IntPtr dstFilter, IntPtr param);

        [DllImport(SwScale, CallingConvention = CallingConvention.Cdecl)]
        private static extern int sws_scale(IntPtr context, IntPtr[] srcSlice, int[] srcStride, int srcSliceY, int srcSliceH, IntPtr[] dst, int[] dstStride);

        [DllImport(SwScale, CallingConvention = CallingConvention.Cdecl)]
        private static extern void sws_freeContext(IntPtr context);

        /// <summary>Scales the source planes into the destination planes (bilinear); false when libswscale refuses the formats.</summary>
        public static bool ConvertTo(IntPtr[] srcPlanes, int[] srcSteps, int srcFormat, int srcWidth, int srcHeight,
            IntPtr[] dstPlanes, int[] dstSteps, int dstFormat, int dstWidth, int dstHeight)
        {
            IntPtr context = sws_getContext(srcWidth, srcHeight, srcFormat, dstWidth, dstHeight, dstFormat, (int)SwsFlags.SWS_BILINEAR, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (context == IntPtr.Zero)
                return false;
            try
            {
                return sws_scale(context, srcPlanes, srcSteps, 0, srcHeight, dstPlanes, dstSteps) > 0;
            }
            finally
            {
                sws_freeContext(context);
            }
        }
    }
}
