using System;
using System.IO;
using System.Windows.Media.Imaging;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI
{
    /// <summary>
    /// Stand-in for the client's video renderer: turns a frame into a picture for the viewers. It decodes JPEG frames
    /// (MJPEG) with WPF's own decoder; for the other codecs (decoded in the original by its native decoders) it gives
    /// no picture and the viewer shows the channel without one.
    /// </summary>
    public class VideoFrameExtractor
    {
        private readonly IFrameDecodingService _frameDecodingService;

        public VideoFrameExtractor(IFrameDecodingService frameDecodingService)
        {
            _frameDecodingService = frameDecodingService;
        }

        /// <summary>The frame's picture (frozen, usable from any thread), or null.</summary>
        public BitmapSource TryExtract(FrameRef frame)
        {
            if (frame == null || !frame.FrameWrapper.IsMjpeg() || frame.FrameWrapper.UndecodedRefData == null)
                return null;
            var data = frame.FrameWrapper.UndecodedRefData;
            try
            {
                var decoder = new JpegBitmapDecoder(new MemoryStream(data.Buffer, data.Offset, data.Length, false),
                    BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                var picture = decoder.Frames[0];
                picture.Freeze();
                return picture;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "A frame of " + frame.SrcId + " is no JPEG picture");
                return null;
            }
        }
    }
}
