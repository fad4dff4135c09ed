/*
 * Carries undecoded AAC bytes from RTP together with the config value and the size, index and
 * index-delta lengths it is constructed with. Of the base sound fields only Bitrate is set, so the
 * sample rate, bits and channels stay 0.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawRTPAACFrame : RawSoundFrame
    {
        public int Config;
        public int IndexDeltaLength;
        public int IndexLength;
        public int SizeLength;
        public RawRTPAACFrame()
        {

        }
        public RawRTPAACFrame(IReferencedBytes refBytes, int config, int indexDeltaLength, int indexLength, int sizeLength, int bitrate)
        {
            this.UndecodedRefData = refBytes;
            this.Config = config;
            this.IndexDeltaLength = indexDeltaLength;
            this.IndexLength = indexLength;
            this.SizeLength = sizeLength;
            this.Bitrate = bitrate;
        }
    }
}
