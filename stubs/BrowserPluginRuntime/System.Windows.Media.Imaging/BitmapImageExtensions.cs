// Stand-in for the browser plug-in runtime's BitmapSource.SetSource(Stream), which WPF's
// BitmapImage lacks: the image is decoded from the stream at once.
using System.IO;

namespace System.Windows.Media.Imaging
{
    public static class BitmapImageExtensions
    {
        public static void SetSource(this BitmapImage image, Stream stream)
        {
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
        }
    }
}
