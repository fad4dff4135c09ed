/*
 * MS ADPCM sound frame. When those arguments are omitted, the data constructor defaults to 8000
 * Hz, mono and 16 bits per sample.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class RawMSADPCMFrame : RawSoundFrame
    {

        public RawMSADPCMFrame()
        {
        }

        public RawMSADPCMFrame(byte[] data, int samplesrate = 8000, int channels = 1, int bitsPerSample = 16)
            : base()
        {
            Data = data.AsReusableArray();
            samplesRate = samplesrate;
            this.bitsPerSample = bitsPerSample;
            this.channels =  channels;
        }
    }
}
