using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawMPEGAudioFrame : RawSoundFrame
    {
        public RawMPEGAudioFrame()
        {
        }

        public RawMPEGAudioFrame(IReferencedBytes refBytes)
        {
            // Uses the reusable array from the shared bytes as this frame's data.
            Data = refBytes.GetReusableArray();
        }

        public override FrameEncodingFormats EncodingFormat
		{
			get
			{
                return FrameEncodingFormats.MPEGAudio;
			}
		}

		/// <summary> Размер кратности фрейма, для округления конец фрейма, до гранциы кадра аудио формата. Используется при деархивации.</summary>
        public static int Granularity()
		{
			// Frame ends read from the archive are rounded to multiples of 4096, such as 4096,
			// 8192 or 12288.
			return 4096;
		}
	}
}
