/*
 * Shared client helpers. They map a direction code to localized text and collect the ids of
 * channels attached to given analysts. They also grab the plate area from a rendered element as a
 * JPEG BitmapImage and draw a box around it. Plate edges L, T, R and B are multiplied by the
 * element's actual size, so they are fractions of it. The area is padded by 10 pixels on each side
 * and clamped to the element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor;
using Gardalor.GUI;
using AutoVPRSPlugin;
using GUISDK.Helpers;
using Localization.Strings.AutoVPRSPlugin;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Common
{
	internal static class CarUtils
	{
        /// <summary>
        /// These two analyst ids are the ones GetAllowedPluginChannels collects channels for.
        /// </summary>
        public static Guid AnalystCalvaraId = new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9");
        public static Guid AnalystAutoMarshalId = new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31");
        /// <summary>
        /// 0 maps to unknown, -1 to out and 1 to in; any other value gives an empty string.
        /// </summary>
        public static string GetDirectionStr(int direction)
        {
            if (direction == 0)
            {
                return Reports.DirectionUnknown;
            }

            if (direction == -1)
            {
                return Reports.DirectionOut;
            }

            if (direction == 1)
            {
                return Reports.DirectionIn;
            }

            return "";
        }
		
        /// <summary>
        /// Returns channel ids in the order the root object lists its channels, or an empty list if
        /// none have this analyst attached.
        /// </summary>
        public static List<Guid> GetPluginChannels(ISecObjectDescription rootSecObj, Guid analystId)
        {
            List<IChannelDescription> channels = rootSecObj.GetAllChildrenChannelDescriptions();
            List<Guid> calvaraChainChannels = new List<Guid>();
            foreach (var channel in channels)
            {
                if (channel.AttachedAnalysts.Contains(analystId))
                {
                    Guid channelId = channel.Id;
                    calvaraChainChannels.Add(channelId);
                }
            }

            return calvaraChainChannels;
        }

        /// <summary>
        /// The two lists are joined without removing duplicates, so a channel attached to both
        /// analysts appears twice.
        /// </summary>
        public static List<Guid> GetAllowedPluginChannels(ISecObjectDescription rootSecObj)
        {
            List<Guid> calvaraChainChannels = CarUtils.GetPluginChannels(rootSecObj, CarUtils.AnalystCalvaraId);
            List<Guid> autoMarshalChainChannels = CarUtils.GetPluginChannels(rootSecObj, CarUtils.AnalystAutoMarshalId);
            List<Guid> all = new List<Guid>(calvaraChainChannels);
            all.AddRange(autoMarshalChainChannels);
            return all;
        }

        /// <summary>
        /// Any failure is logged and yields null. With a null element, GetScreenshotImage returns
        /// null and the rectangle step then throws, so this also ends in the catch.
        /// </summary>
        public static BitmapImage GetPlateImage(FrameworkElement frameworkElement, PlateRecognizedEvent plateEvent)
        {
            BitmapImage bitmapImage = null;
            try
            {
                RenderTargetBitmap screenshotImage = CarUtils.GetScreenshotImage(frameworkElement);
                Rect plateRecognitionAreaRect = CarUtils.GetPlateRecognitionAreaRect(frameworkElement ,plateEvent);
                bitmapImage = CarUtils.GetCroppedImage(screenshotImage, plateRecognitionAreaRect);
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "Не удалось снять скриншот");
            }
            return bitmapImage;
        }

        /// <summary>
        /// RenderOpen replaces the visual's previous drawing, so only the latest box shows. The
        /// visual is added to the panel only while it has no UIElement parent, so repeated calls do
        /// not add it twice. The panel must also be a FrameworkElement.
        /// </summary>
        public static void DrawRectangle(IDrawingPanel drawingPanel, PlateRecognizedEvent plateEvent, DrawingVisual drawingVisual)
        {
            Rect plateRecognitionAreaRect = CarUtils.GetPlateRecognitionAreaRect(drawingPanel as FrameworkElement, plateEvent);
            Pen pen = new Pen(Brushes.OrangeRed, 3.0);
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                if (drawingVisual.FindVisualParent<UIElement>() == null)
                {
                    drawingPanel.AddVisual(drawingVisual);
                }
                drawingContext.DrawRectangle(null, pen, plateRecognitionAreaRect);
            }
        }

        /// <summary>
        /// Example: on a 1000x500 element with L=0.2, T=0.4, R=0.3 and B=0.5, X=190, Y=190,
        /// Width=120 and Height=70. Clamping a negative X or Y to 0 keeps the width and height
        /// unchanged.
        /// </summary>
        private static Rect GetPlateRecognitionAreaRect(FrameworkElement frameworkElement, PlateRecognizedEvent plateEvent)
        {
            var plateRecognitionAreaRect = new Rect
            {
                X = plateEvent.L * frameworkElement.ActualWidth - 10,
                Y = plateEvent.T * frameworkElement.ActualHeight - 10,
                Width = (plateEvent.R - plateEvent.L) * frameworkElement.ActualWidth + 20,
                Height = (plateEvent.B - plateEvent.T) * frameworkElement.ActualHeight + 20
            };
            // Check arguments for exceptions
            if (plateRecognitionAreaRect.X < 0.0) plateRecognitionAreaRect.X = 0.0;
            if (plateRecognitionAreaRect.Y < 0.0) plateRecognitionAreaRect.Y = 0.0;
            // This shrinks the width so the box ends at the right edge. For example, with a width
            // of 1000, L=0.95 and R=1.0 give X=940 and Width=70, and the width is cut to 60.
            if (plateRecognitionAreaRect.X + plateRecognitionAreaRect.Width > frameworkElement.ActualWidth)
                plateRecognitionAreaRect.Width = frameworkElement.ActualWidth - plateRecognitionAreaRect.X;
            if (plateRecognitionAreaRect.Y + plateRecognitionAreaRect.Height > frameworkElement.ActualHeight)
                plateRecognitionAreaRect.Height = frameworkElement.ActualHeight - plateRecognitionAreaRect.Y;

            return plateRecognitionAreaRect;
        }
        
        /// <summary>
        /// Renders the element at 96 DPI in Pbgra32, with its size truncated to whole pixels.
        /// </summary>
        private static RenderTargetBitmap GetScreenshotImage(FrameworkElement frameworkElement)
        {
            if (frameworkElement == null)
            {
                return null;
            }
            var fullImage = new RenderTargetBitmap(
                (int)frameworkElement.ActualWidth, 
                (int)frameworkElement.ActualHeight, 
                96, 
                96, 
                PixelFormats.Pbgra32);
            fullImage.Render(frameworkElement);
            return fullImage;
        }

        /// <summary>
        /// The casts truncate fractional coordinates. The stream is rewound because saving leaves
        /// its position at the end, and BitmapImage reads from the current position.
        /// </summary>
        private static BitmapImage GetCroppedImage(RenderTargetBitmap fullImage, Rect rect)
        {
            var sourceRect = new Int32Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);    
            var croppedBitmap = new CroppedBitmap(fullImage, sourceRect);
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));
            var ms = new MemoryStream();
            encoder.Save(ms);
            ms.Seek(0, SeekOrigin.Begin);
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();
            return bitmapImage;
        }
	}
}
