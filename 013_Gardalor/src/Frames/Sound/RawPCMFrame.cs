/*
 * Raw PCM frame with a caller-supplied format. Sample rate, bits per sample, channels and bit
 * order are copied as given without checks, and Bitrate stays 0.
 */
using System;

namespace Gardalor.Frames.Sound
{    
    [Serializable]
    public class RawPCMFrame : RawSoundFrame
    {
        public GBitOrder BitOrder
        {
            get;
            set;
        }

        public RawPCMFrame()
        {
            
        }

        public RawPCMFrame(IReferencedBytes refBytes, int samplesrate, int bitspersample, int channels, GBitOrder bitorder)
        {
            UndecodedRefData = refBytes;
            SamplesPerSecond = samplesrate;
            BitsPerSample = bitspersample;
            Channels = channels;
            BitOrder = bitorder;
        }
    }
}
