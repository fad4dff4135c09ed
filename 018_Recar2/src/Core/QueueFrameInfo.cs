/*
 * Plain mutable record that pairs an image matrix with its creation time and a numeric channel id.
 */
#region Using Directives

using System;
using Dalledor.Imaging;

#endregion

namespace Recar2.Core
{
    public class QueueFrameInfo
    {
        public IImageMatrix Matrix;
        public DateTime Created;
        public int ChannelId;

        public QueueFrameInfo(IImageMatrix m, DateTime created, int channelId)
        {
            Created = created;
            ChannelId = channelId;
            Matrix = m;
        }
    }
}
