using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    public static class RawFrameExtension
    {
        /// <summary>
        /// Releases one consumer on each frame's undecoded data; call once for each earlier
        /// AddConsumersForIEnumerable on the same frames.
        /// </summary>
        public static void DelConsumersForIEnumerable(this IEnumerable<RawFrame> list)
        {
            foreach (var frame in list)
            {
                frame.UndecodedData.DelConsumers(1);
            }
        }

        /// <summary>
        /// Adds one consumer to each frame's undecoded data; every call needs a matching
        /// DelConsumersForIEnumerable.
        /// </summary>
        public static void AddConsumersForIEnumerable(this IEnumerable<RawFrame> list)
        {
            foreach (var frame in list)
            {
                frame.UndecodedData.AddConsumers(1);
            }
        }

        /// <summary> Проверка, что фрейм использует данные предыдущего фрейма </summary>
        public static bool IsDependentFrame(this RawFrame rawFrame)
        {
            return rawFrame.IsH264_P_OrMpeg4_P();
        }

        /// <summary> Проверка, что этот фрейм является видео фреймом </summary>
        public static bool IsVideoFrame(this RawFrame rawFrame)
        {
            return rawFrame.FrameType == FrameTypes.Picture;
        }

        /// <summary> Проверка, что этот фрейм является аудио фреймом </summary>
        public static bool IsSoundFrame(this RawFrame rawFrame)
        {
            return rawFrame.FrameType == FrameTypes.Sound;
        }

        /// <summary>
        /// Проверка, что фрейм является фреймом MJPEG
        /// </summary>
        public static bool IsMjpeg(this RawFrame rawFrame)
        {
            return rawFrame.EncodingFormat == FrameEncodingFormats.MJPEG;
        }

        /// <summary> Проверка, что фрейм закодирован формтом mpeg4 </summary>
        public static bool IsMpeg4(this RawFrame rawFrame)
        {
            return rawFrame.IsMpeg4_I() || rawFrame.IsMpeg4_P();
        }

        /// <summary> Проверка, что фрейм закодирован полным  кадром формтом mpeg4 </summary>
        public static bool IsMpeg4_I(this RawFrame rawFrame)
        {
            return rawFrame.EncodingFormat == FrameEncodingFormats.MPEG4_I;
        }

        /// <summary> Проверка, что фрейм закодирован дифференциальным кадром формтом mpeg4 </summary>
        public static bool IsMpeg4_P(this RawFrame rawFrame)
        {
            return rawFrame.EncodingFormat == FrameEncodingFormats.MPEG4_P;
        }

        /// <summary> Проверка, что фрейм закодирован формтом mpeg4 или h264 </summary>
        public static bool IsH264_I_OrMpeg4_I(this RawFrame rawFrame)
        {
            return rawFrame.IsH264_I() || rawFrame.IsMpeg4_I();
        }

        /// <summary> Проверка, что фрейм закодирован формтом mpeg4 или h264 </summary>
        public static bool IsH264OrMpeg4(this RawFrame rawFrame)
        {
            return rawFrame.IsMpeg4() || rawFrame.IsH264();
        }

        /// <summary> Проверка, что фрейм закодирован формтом h264 </summary>
        public static bool IsH264(this RawFrame rawFrame)
        {
            return rawFrame.IsH264_I() || rawFrame.IsH264_P();
        }

        /// <summary> Проверка, что фрейм закодирован фреймом h264 </summary>
        public static bool IsH264_I(this RawFrame rawFrame)
        {
            return rawFrame.EncodingFormat == FrameEncodingFormats.H264_I;
        }

        /// <summary> Проверка, что фрейм закодирован фреймом h264 </summary>
        public static bool IsH264_P(this RawFrame rawFrame)
        {
            return rawFrame.EncodingFormat == FrameEncodingFormats.H264_P;
        }

        /// <summary> Проверка, что фрейм является зависимым от предыдущего h264 кадра </summary>
        public static bool IsH264_P_OrMpeg4_P(this RawFrame rawFrame)
        {
            return rawFrame.IsH264_P() || rawFrame.IsMpeg4_P();
        }

        /// <summary> Проверка, что перечень последовательных фреймов согласован и нет ошибок в зависимостях фреймов. </summary>
        public static bool IsCorrectDepends(this IEnumerable<RawFrame> list)
        {
            RawFrame prevFrame = null;

            foreach (var frame in list)
            {
                if (prevFrame == null)
                {
                    // The first frame must not depend on a frame outside the list.
                    if (!frame.IsDependentFrame())
                    {
                        prevFrame = frame;
                        continue;
                    }
                    return false;
                }

                // An independent frame after the first restarts the chain.
                if (!frame.IsDependentFrame())
                {
                    prevFrame = frame;
                    continue;
                }

                // A dependent frame must name the previous frame's Id; a missing PrevFrameId
                // fails.
                if (frame.PrevFrameId == null || frame.PrevFrameId != prevFrame.Id)
                {
                    return false;
                }

                prevFrame = frame;
            }

            return true;
        }
    }

}
