using System;


namespace Gardalor.Frames
{
    /// <summary>
    /// This class is the base class of raw frames.
    /// It has a time stamp and a method for obtaining a decoded image from a raw frame.
    /// </summary>
    [Serializable]
    public abstract class RawFrame
    {
        #region Public fields

        /// <summary>
        /// Public and serialized, unlike the frame data.
        /// </summary>
        public DateTime TimeStamp;

        #endregion

        #region Private and protected fields

        /// <summary>
        /// Not serialized, so after deserialization UndecodedRefData is null.
        /// </summary>
        [NonSerialized]
        private IReferencedBytes _refData;

        #endregion

        #region RawFrame Members
        
        public IReferencedBytes UndecodedRefData
        {
            get { return _refData; }
            set { _refData = value; }
        }

        #endregion
    }
}
