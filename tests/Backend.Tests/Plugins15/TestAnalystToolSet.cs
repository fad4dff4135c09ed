using System;
using System.Drawing;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Services;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// The services an analyst gets at Initialize: the resizer scales with the program's own
    /// ImageResizeService; the rest is not offered.
    /// </summary>
    public class TestAnalystToolSet : IPluginAnalystToolSet, IImageResizer
    {
        public IPluginsConfigReader ConfigReader { get { return null; } }
        public IArchiveEventsReader ArchiveEventsReader { get; set; }
        public IImageResizer ImageResizer { get { return this; } }
        public IImageCreator ImageCreator { get { return null; } }

        public ImageData ScaleImage(ImageData src, Size dstSize, ScaleQuality quality)
        {
            return ImageResizeService.Create().DoResize(src, dstSize, ScaleQualityFactory.GetIppQualityByIndex((int)quality));
        }

        public ImageData ScaleImageWithLowQuality(ImageData originalImage, int w, int h)
        {
            return ScaleImage(originalImage, new Size(w, h), ScaleQuality.Low);
        }

        public void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, ScaleQuality quality) { throw new NotSupportedException(); }
        public bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality) { throw new NotSupportedException(); }
        public bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality) { throw new NotSupportedException(); }
        public bool ZoomRegion(IReferencedImage originalImage, IReferencedImage outImage, System.Windows.Rect relativeZoomRect) { throw new NotSupportedException(); }
        public ImageData ScaleImageWithLowQuality(ImageData originalImage, double scale) { throw new NotSupportedException(); }
    }
}
