using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FaceRecognition.Common;

namespace FaceRecognition.Client.Common
{
    /// <summary>
    /// Face photos travel and are stored as JPEG pictures of 24-bit colour.
    /// </summary>
    internal static class ImageCompressed24BitExtensions
    {
        public static ImageCompressed24Bit GetCompressedImage(this BitmapFrame frame)
        {
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(frame, PixelFormats.Bgr24, null, 0)));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return new ImageCompressed24Bit(stream.ToArray());
            }
        }

        public static BitmapFrame GetDecompressedImage(this ImageCompressed24Bit image)
        {
            if (image?.Data == null)
            {
                return null;
            }

            var frame = BitmapFrame.Create(new MemoryStream(image.Data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            frame.Freeze();
            return frame;
        }
    }
}
