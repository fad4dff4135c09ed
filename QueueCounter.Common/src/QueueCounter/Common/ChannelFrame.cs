using System;
using Gardalor;

namespace QueueCounter.Common
{
    /// <summary>
    /// A zone's picture waiting for the detector: the channel's name, the zone, the masked crop of the frame and the
    /// zone's sensitivity (the lowest score a person is counted with).
    /// </summary>
    public class ChannelFrame
    {
        public ChannelFrame(string channelName, Guid zoneId, ImageData image, float sensitivity)
        {
            ChannelName = channelName;
            ZoneId = zoneId;
            Image = image;
            Sensitivity = sensitivity;
        }

        public string ChannelName { get; }

        public Guid ZoneId { get; }

        public ImageData Image { get; }

        /// <summary>The same picture as Image (its Timestamp is the frame's time).</summary>
        public ImageData Frame => Image;

        public float Sensitivity { get; }
    }
}
