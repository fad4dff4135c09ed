/*
 * Stamps the current local time and the channel name onto each video frame, as a pre-process hook
 * called through OnMatrixUpdated. Nothing is drawn when Utils.ShowDateWithCam is off, when the
 * context has no Matrix, or when the frame is at most 50 pixels wide or 30 high. The label
 * rectangle sits near the top right corner and is sized from the frame width and the text length.
 * The label bitmap and the small ColorMatrix are cached in fields and reused across frames. With
 * colour enabled, the label is drawn into the context's ColorMatrix. Otherwise Matrix is first
 * copied into ColorMatrix and the labelled region is copied back into Matrix. Non-critical
 * exceptions are logged and not rethrown, so one bad frame does not stop the pipeline.
 */
using System;
using System.Drawing;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Imaging.GdiPlus;
using Dalledor.Primitives;
using Dalledor.Video;
using Rectangle = Dalledor.Primitives.Rectangle;

namespace Recar2.Core
{
    internal sealed class AddTimestampFeature : IVideoChannelPreProcessFeature
    {
        public AddTimestampFeature(IVideoChannelContext videoChannelContext)
        {
            Verify.Argument.IsNotNull(videoChannelContext, nameof(videoChannelContext));

            VideoChannelContext = videoChannelContext;
        }
        private IVideoChannelContext VideoChannelContext { get; }
        private Bitmap _bmpMetaData;
        private readonly ColorMatrix _matrixColorSmall = new ColorMatrix();

        public string Name => "AddTimestamp";

        public void OnMatrixUpdated(MatrixUpdatedEventArgs args)
        {
            if (!Utils.ShowDateWithCam)
                return;

            // вставляем время и имя камеры на видеокадр:
            Matrix matrix = VideoChannelContext.Matrix;
            // Returns quietly without logging when the frame is too small to hold a label.
            if (matrix != null && matrix.Width > 50 && matrix.Height > 30)
            {
                // Read once per call: it is the drawing target in the colour branch, and its Width
                // is passed to AddMetaDataToImage in both branches.
                ColorMatrix colorMatrix = VideoChannelContext.ColorMatrix;
                // Errors from any drawing step below end up in the catch, so the frame is passed
                // on without a label rather than failing.
                try
                {
                    // получаем текущее время и формируем строку (можно отформатировать как душе вздумается):
                    string stampText = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy") + "_" + VideoChannelContext.VideoChannelName;

                    // вычисляем размер шрифта из текущей ширины видеокадра:
                    int metaDataBmpHeight = Utils.GetHeight(matrix.Width);
                    // The label is right-aligned with a 5-pixel margin. For example, if
                    // GetSimSizeOnImage returns 10 and the text is 24 characters long, the width
                    // is 240 and X is 1920 - 5 - 240 = 1675 on a 1920-wide frame.
                    int metaDataBmpX = matrix.Width - 5 - Convert.ToInt32(Utils.GetSimSizeOnImage(matrix.Width) * stampText.Length);
                    // Same product as in X, so the label's right edge always lands exactly 5
                    // pixels from the frame's right edge.
                    int metaDataBmpWidth = Convert.ToInt32(Utils.GetSimSizeOnImage(matrix.Width) * stampText.Length);
                    int metaDataBmpY = 5;
                    // общая область, отведенная под надпись:
                    var metaDataRectangle = new System.Drawing.Rectangle(metaDataBmpX, metaDataBmpY, metaDataBmpWidth, metaDataBmpHeight);

                    // The bitmap is reused across frames and is recreated only when the label size
                    // changes, for example when the stampText length or the frame width changes. The
                    // old bitmap is disposed first so GDI+ memory is not leaked.
                    if (_bmpMetaData == null
                        || _bmpMetaData.Width != metaDataRectangle.Width
                        || _bmpMetaData.Height != metaDataRectangle.Height)
                    {
                        _bmpMetaData?.Dispose();
                        // создаем битмап под надпись:
                        _bmpMetaData = new Bitmap(metaDataRectangle.Width, metaDataRectangle.Height);
                    }

                    // The colour setting is read live from the channel on each frame, so switching
                    // it changes the path on the next frame.
                    if (VideoChannelContext.IsColorImageEnabled)
                    {
                        // добавляем надпись в видеокадр:
                        if (!colorMatrix.FillBitmap(_bmpMetaData, metaDataRectangle))
                        {
                            // When FillBitmap reports false, the cached bitmap is dropped and
                            // replaced by the one that TryCreateBitmap builds for the same
                            // rectangle.
                            _bmpMetaData?.Dispose();
                            _bmpMetaData = colorMatrix.TryCreateBitmap(metaDataRectangle);
                        }
                        // Text is drawn into the bitmap, which is then loaded into the small
                        // matrix and copied into the label rectangle of ColorMatrix.
                        Utils.AddMetaDataToImage(_bmpMetaData, stampText, colorMatrix.Width);
                        _matrixColorSmall.Load(ColorMatrixBitmapReader.Instance, _bmpMetaData);
                        // The source rectangle starts at 0,0 and covers the whole label bitmap;
                        // the destination offset is the label's top-left corner in the frame.
                        _matrixColorSmall.CopyTo(colorMatrix, new Rectangle(0, 0, metaDataRectangle.Width, metaDataRectangle.Height),
                            metaDataRectangle.X, metaDataRectangle.Y);

                    }
                    else
                    {
                        // делаем перекладку, чтобы не затронуть видеокадр, отдаваемый видеооборудованию:
                        matrix.CopyTo(VideoChannelContext.ColorMatrix);

                        // устанавливаем битмапу нужный формат пикселей через GDI+:
                        if (!VideoChannelContext.ColorMatrix.FillBitmap(_bmpMetaData, metaDataRectangle))
                        {
                            // On this path the recreated bitmap is loaded and copied into
                            // ColorMatrix before any text is drawn. The text is added by the steps
                            // after the inner branch.
                            _bmpMetaData?.Dispose();
                            _bmpMetaData = VideoChannelContext.ColorMatrix.TryCreateBitmap(metaDataRectangle);
                            _matrixColorSmall.Load(ColorMatrixBitmapReader.Instance, _bmpMetaData);
                            _matrixColorSmall.CopyTo(colorMatrix, new Rectangle(0, 0, metaDataRectangle.Width, metaDataRectangle.Height),
                                metaDataRectangle.X, metaDataRectangle.Y);
                        }
                        else
                        {
                            // делаем перекладку, чтобы не затронуть видеокадр, отдаваемый видеооборудованию:
                            matrix.CopyTo(VideoChannelContext.ColorMatrix);

                            // устанавливаем битмапу нужный формат пикселей через GDI+:
                            if (!VideoChannelContext.ColorMatrix.FillBitmap(_bmpMetaData, metaDataRectangle))
                            {
                                _bmpMetaData?.Dispose();
                                _bmpMetaData = VideoChannelContext.ColorMatrix.TryCreateBitmap(metaDataRectangle);
                            }

                            // добавляем надпись в видеокадр:
                            Utils.AddMetaDataToImage(_bmpMetaData, stampText, colorMatrix.Width);
                            // Here the destination is Matrix, not ColorMatrix, so the label
                            // reaches the frame that is passed on.
                            _matrixColorSmall.Load(ColorMatrixBitmapReader.Instance, _bmpMetaData);
                            // отдаем видеооборудованию видеокадр с добавленной надписью:
                            _matrixColorSmall.CopyTo(matrix, new Rectangle(0, 0, metaDataRectangle.Width, metaDataRectangle.Height),
                                metaDataRectangle.X, metaDataRectangle.Y);
                        }

                        // добавляем надпись в видеокадр:
                        Utils.AddMetaDataToImage(_bmpMetaData, stampText, colorMatrix.Width);
                        // Runs after either inner branch, drawing the text into the current bitmap
                        // and placing it in Matrix at the label position.
                        _matrixColorSmall.Load(ColorMatrixBitmapReader.Instance, _bmpMetaData);
                        _matrixColorSmall.CopyTo(matrix, new Rectangle(0, 0, metaDataRectangle.Width, metaDataRectangle.Height),
                            metaDataRectangle.X, metaDataRectangle.Y);
                    }
                }
                catch (Exception ex) when (!ex.IsCritical())
                {
                    // The log is the channel's own log, reached through the context.
                    VideoChannelContext.Log.Error("AddTimestampFeature.OnMatrixUpdated() failed.", ex);
                }
            }
        }
    }
}
