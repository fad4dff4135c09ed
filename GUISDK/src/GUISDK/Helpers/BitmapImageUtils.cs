using System;
using System.IO;
using System.Windows.Media;

namespace GUISDK.Helpers
{
    /// <summary>Pictures for the client's views.</summary>
    public static class BitmapImageUtils
    {
        /// <summary>A frozen WPF copy of a GDI+ bitmap (through PNG, so that its transparency stays).</summary>
        public static System.Windows.Media.Imaging.BitmapSource BitmapSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                var frame = System.Windows.Media.Imaging.BitmapFrame.Create(stream,
                    System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
        }

        /// <summary>
        /// The picture of the file, made smaller (its proportions kept) when it is wider or higher than the bounds.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage LoadResizedImage(string fileName, int maxWidth, int maxHeight)
        {
            var image = LoadImage(fileName, 0);
            if (image.PixelWidth <= maxWidth && image.PixelHeight <= maxHeight)
                return image;
            var scale = Math.Min((double)maxWidth / image.PixelWidth, (double)maxHeight / image.PixelHeight);
            return LoadImage(fileName, Math.Max(1, (int)(image.PixelWidth * scale)));
        }

        private static System.Windows.Media.Imaging.BitmapImage LoadImage(string fileName, int decodePixelWidth)
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(Path.GetFullPath(fileName));
            image.DecodePixelWidth = decodePixelWidth;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Reads the named figure from a vector-picture file: one figure a line, "Name=path markup" (WPF's path
        /// mini-language), such as the client's Resources\vectorpicts.dat.
        /// </summary>
        public static StreamGeometry GetStreamGeomFromFile(string path, string name)
        {
            foreach (var line in File.ReadAllLines(path))
            {
                var separator = line.IndexOf('=');
                if (separator > 0 && line.Substring(0, separator).Trim() == name)
                {
                    var geometry = (StreamGeometry)Geometry.Parse(line.Substring(separator + 1).Trim());
                    geometry.Freeze();
                    return geometry;
                }
            }
            throw new InvalidDataException($"No figure '{name}' in {path}.");
        }
    }
}
