/*
 * IMA sound frame whose sample rate, bits per sample and channel count all come from the caller.
 * The bitrate is left at whatever the base class holds.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawIMAFrame : RawSoundFrame
    {
        public RawIMAFrame()
        {
        }

        public RawIMAFrame(byte[] data, int samplesrate, int bitspersample, int channels)
            : base()
        {
            Data =  data.AsReusableArray();
            samplesRate = samplesrate;
            bitsPerSample = bitspersample;
            this.channels = channels;
        }
    }
}
