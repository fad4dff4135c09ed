/*
 * Helpers for the face plugin UI: finding which channels have a given analyst attached, and
 * letting the user pick image files and mark a face region in each. TryGetPhotosFromFiles is a
 * lazy iterator, so the file dialog opens only when a caller starts enumerating. Each loaded image
 * is converted to 24-bit BGR and passed to GetCroppedBitmap, which shows a region selector and
 * crops to the chosen rectangle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor;
using Localization;
using Microsoft.Win32;

namespace FaceRecognition.Client.Common
{
    internal class FaceUtils
    {
        /// <summary>
        /// Fixed analyst ids, parsed once as readonly statics.
        /// </summary>
        public static readonly Guid CognitecAnalystId = new Guid("a202c213-5e53-4ba0-93a3-a761274bcba8");
        public static readonly Guid ThreeDiViAnalystId = new Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0");

        /// <summary>
        /// Каналы, к которым подключен определенный аналитик-detector
        /// </summary>
        public static List<Guid> GetFaceAnalystChannels(IPluginClientToolSet pluginToolSet, Guid analystId)
        {
            // Walks every channel description under the root security object and keeps a channel
            // when its attached analysts include analystId. The list keeps enumeration order and
            // is empty if nothing matches.
            var allChildrenChannelDescriptions = pluginToolSet.ConfigReader.RootSecObjectDescription.GetAllChildrenChannelDescriptions();
            var channelList = new List<Guid>();
            foreach (var channel in allChildrenChannelDescriptions)
            {
                if (channel.AttachedAnalysts.Contains(analystId))
                {
                    var channelId = channel.Id;
                    channelList.Add(channelId);
                }
            }
            return channelList;
        }


        public static IEnumerable<BitmapFrame> TryGetPhotosFromFiles()
        {
            //добавление фото из разных источников
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                FileName = "",
                DefaultExt = ".jpg",
                Filter = Strings.FaceRecognitionPlugin.AllPictures + " (*.jpg;*.jpeg;*.bmp;*.png)|*.jpg;*.jpeg;*.bmp;*.png",
                Title = Strings.FaceRecognitionPlugin.Choose
            };

            bool? ch = null;
            try
            {
                // An exception from showing the dialog is logged and then handled like a cancel,
                // since ch stays null.
                ch = dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, string.Empty);
            }

            if (ch == null || !ch.Value)
            {
                yield break;
            }

            foreach (var resultPhotoLoadFile in dialog.FileNames)
            {
                BitmapImage srcImage;
                try
                {
                    srcImage = new BitmapImage(new Uri(resultPhotoLoadFile));
                }
                catch (Exception)
                {
                    // A file that cannot be loaded shows an error and ends the whole sequence.
                    // Frames already yielded stay with the caller, and later files are not read.
                    MessageBox.Show(string.Format(Strings.FaceRecognitionPlugin.ErrorLoad, Path.GetFileName(resultPhotoLoadFile)), Strings.FaceRecognitionPlugin.Error,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    yield break;
                }

                // Converting to Bgr24 before cropping gives every returned frame the same pixel
                // format, whatever the source file was.
                var src = new FormatConvertedBitmap(srcImage, PixelFormats.Bgr24, null, 0);
                var croppedSrc = GetCroppedBitmap(src);
                // A cancelled region selection skips only this file; the loop moves on to the next
                // one.
                if (croppedSrc != null)
                {
                    yield return croppedSrc;
                }
            }
        }

        private static BitmapFrame GetCroppedBitmap(BitmapSource bmpSrc)
        {
            var regionSelector = new RegionSelector
            {
                Title = Strings.FaceRecognitionPlugin.SelectFace
            };
            regionSelector.SetCurrentFrame(bmpSrc);
            var reg = regionSelector.ShowDialog();
            if (reg != null && reg.Value)
            {
                // The selector's Value is in fractions of the image size, scaled here to pixels
                // and truncated by the int casts. For example, Left 0.25 and Width 0.5 on an
                // 800-pixel-wide image give x 200 and width 400.
                return BitmapFrame.Create(new CroppedBitmap(bmpSrc, new Int32Rect((int)(regionSelector.Value.Left * bmpSrc.PixelWidth), (int)(regionSelector.Value.Top * bmpSrc.PixelHeight),
                                              (int)(regionSelector.Value.Width * bmpSrc.PixelWidth), (int)(regionSelector.Value.Height * bmpSrc.PixelHeight))));
            }
            return null;
        }

    }
}
