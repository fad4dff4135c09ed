using System;

namespace Gardalor.Frames.Sound
{
    /// <summary>
    /// Base for undecoded audio frames: the format fields are plain storage and the setters accept
    /// any value, zero included.
    /// </summary>
    [Serializable]
    public abstract class RawSoundFrame : RawFrame
    {
        #region Fields

        int _bitsPerSample;
        int _samplesRate;
        int _channels;
        int _bitrate;

        #endregion

        #region Properties
        /// <summary>
        /// Количество бит на один воиспроизводимый семпл
        /// </summary>
        public int BitsPerSample
        {
            get { return _bitsPerSample; }
            set { _bitsPerSample = value; }
        }
        /// <summary>
        /// Количество семплов в секунду
        /// </summary>
        public int SamplesPerSecond
        {
            get { return _samplesRate; }
            set { _samplesRate = value; }
        }
        /// <summary>
        /// Количество каналов аудио потока
        /// </summary>
        public int Channels
        {
            get { return _channels; }
            set { _channels = value; }
        }
        /// <summary>
        /// Битрейт исходного аудио потока, бит/cек
        /// </summary>
        public int Bitrate
        {
            get { return _bitrate; }
            set { _bitrate = value; }
        }
        #endregion
        /// <summary>
        /// Protected, so only the codec subclasses can be created.
        /// </summary>
        protected RawSoundFrame(){}
    }
}
