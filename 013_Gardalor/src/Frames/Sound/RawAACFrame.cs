/*
 * Carries one undecoded AAC sound frame and its profile. The full constructor copies the payload
 * and the stream settings into the base sound frame. The parameterless constructor leaves every
 * value at its default.
 */
using System;

namespace Gardalor.Frames.Sound
{
    [Serializable]
    public class RawAACFrame : RawSoundFrame
    {
        private AACProfile _profile;

        #region Constructors

        public RawAACFrame() { }

        /// <summary>
        /// The caller's values are stored as given, with no checks on the rate, bits, channels or
        /// bitrate.
        /// </summary>
        public RawAACFrame(IReferencedBytes refBytes, AACProfile profile, int samplesrate, int bitspersample, int channels, int bitrate)
        {
            _profile = profile;
            this.UndecodedRefData = refBytes;
            SamplesPerSecond = samplesrate;
            this.BitsPerSample = bitspersample;
            this.Channels = channels;
            Bitrate = bitrate;
        }

        #endregion
        
        public AACProfile Profile { get { return _profile; } set { _profile = value; } }
    }
}
