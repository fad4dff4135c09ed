/*
 * Real-time event carrying one heat-map JPEG as bytes, which HeatMapVisualizer decodes.
 */
namespace HeatMaps
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    using Gardalor.RealTimeFrameProviding;

    [Serializable]
    [Guid("4A8D32D0-6B30-402B-96AF-7C669B7EB858")]
    public class HeatMapShowOnScreenEvent : RawEvent
    {
        public HeatMapShowOnScreenEvent(MemoryStream jpgImageMemoryStream)
        {
            jpgImageMemoryStream.Position = 0;
            int imageLength = (int)jpgImageMemoryStream.Length;
            JpgImage = new byte[imageLength];
            // Copies only Length bytes from the stream's internal buffer, which can be larger than
            // the data. GetBuffer requires a stream whose buffer is exposed.
            Buffer.BlockCopy(jpgImageMemoryStream.GetBuffer(), 0, JpgImage, 0, imageLength);
        }

        public byte[] JpgImage { get; set; }
    }
}
