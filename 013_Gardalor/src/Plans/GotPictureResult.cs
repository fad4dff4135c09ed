using System;
using System.Drawing;

namespace Gardalor.Plans
{
    /// <summary>A picture that a field-of-view provider made for one channel.</summary>
    public class GotPictureResult
    {
        public Guid ChannelId { get; set; }

        public Guid ProviderId { get; set; }

        /// <summary>The request that the picture answers.</summary>
        public Guid RequestId { get; set; }

        public Bitmap ResultBitmap { get; set; }
    }
}
