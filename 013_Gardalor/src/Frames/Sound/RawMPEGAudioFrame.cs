using System;

namespace Gardalor.Frames.Sound
{
	/// <summary>
	/// Заполнение служит для отправки на декодирование
	/// </summary>
	[Serializable]
	public class RawMPEGAudioFrame : RawSoundFrame
	{
		#region Constructors

		public RawMPEGAudioFrame() {}

        /// <summary>
        /// Only the data is set. The format fields stay at their defaults.
        /// </summary>
        public RawMPEGAudioFrame(IReferencedBytes refBytes)
        {
            this.UndecodedRefData = refBytes;
        }

        #endregion
    } // class RawMPEGAudioFrame
}
