/*
 * Draws a text string into the top-right corner of a frame's display image, in place.
 * RenderMetadata copies the target region of the display matrix into a cached bitmap, draws the
 * text on it with Utils.AddMetaDataToImage, loads the bitmap into a small color matrix and copies
 * that back over the same region. The bitmap and both matrices are kept in fields and reused
 * between calls.
 */
using Dalledor;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Imaging.GdiPlus;
using Recar2.Algorithms;
using System;
using System.Drawing;
using Dalledor.Verify;

namespace Recar2.Core
{
	/// <summary>
	/// Текстовые метаданные в изображении
	/// </summary>
	internal sealed class ImageMetadataHelper
	{
		/// <summary>
		/// Reused across calls and replaced only when the text rectangle changes size.
		/// </summary>
		private Bitmap _bmpMetaData;
		private ColorMatrix _colorMtxMetaData;
		private ColorMatrix _colorMtxMetaDataSmall;

		#region private: Utilities

		/// <summary>
		/// Выводит метаданные в кадр
		/// </summary>
		/// <param name="frameInfo">Кадр</param>
		/// <param name="metadata">Метаданные в виде строки</param>
		public void RenderMetadata(FrameInfo frameInfo, String metadata)
		{
			Argument.IsNotNull(frameInfo, nameof(frameInfo));
			Argument.IsNotNull(metadata, nameof(metadata));

			// Экран используем заведомо больший без масштабирования
			var displayMatrix = (frameInfo.Metadata as FrameMetadata)?.DisplayMatrix;
			if (displayMatrix == null)
			{
				return;
			}
			var heightCoeff = Utils.GetHeight(displayMatrix.Width);
			// The text box is right-aligned with a 5-pixel margin: if GetSimSizeOnImage returned
			// 10 and metadata had 8 characters, width would be 80 and x would be Width - 85, so
			// 1835 on a 1920-wide display.
			var xCoordinate = displayMatrix.Width - 5 - Convert.ToInt32(Utils.GetSimSizeOnImage(displayMatrix.Width) * metadata.Length);
			var width = Convert.ToInt32(Utils.GetSimSizeOnImage(displayMatrix.Width) * metadata.Length);
			var yCoordinate = 5;

			var rect = new Rectangle(xCoordinate, yCoordinate, width, heightCoeff);
			// Empty metadata gives zero width and returns here, before any bitmap is created.
			if (rect.Width < 1 || rect.Height < 1) return;

			if (_bmpMetaData == null)
			{
				_bmpMetaData = new Bitmap(rect.Width, rect.Height);
			}
			else if (_bmpMetaData.Width != rect.Width || _bmpMetaData.Height != rect.Height)
			{
				_bmpMetaData.Dispose();
				_bmpMetaData = new Bitmap(rect.Width, rect.Height);
			}

			if (_colorMtxMetaDataSmall == null)
			{
				_colorMtxMetaDataSmall = new ColorMatrix();
			}
			if (displayMatrix is ColorMatrix color)
			{
				// If the region cannot be filled into the cached bitmap, a new bitmap is made from
				// that region instead.
				if (!color.FillBitmap(_bmpMetaData, rect))
				{
					_bmpMetaData?.Dispose();
					_bmpMetaData = color.TryCreateBitmap(rect);
				}

				Utils.AddMetaDataToImage(_bmpMetaData, metadata, color.Width);
				_colorMtxMetaDataSmall.Load(ColorMatrixBitmapReader.Instance, _bmpMetaData);
				_colorMtxMetaDataSmall.CopyTo(color, new Dalledor.Primitives.Rectangle(0, 0, rect.Width, rect.Height), rect.X, rect.Y);
			}
			else if (displayMatrix is Matrix gray)
			{
				if (_colorMtxMetaData == null)
				{
					_colorMtxMetaData = new ColorMatrix();
				}
				// A gray display has no color source for the bitmap, so the whole gray matrix is
				// copied into a color matrix first and the region is taken from there.
				gray.CopyTo(_colorMtxMetaData);
				if (!_colorMtxMetaData.FillBitmap(_bmpMetaData, rect))
				{
					_bmpMetaData?.Dispose();
					_bmpMetaData = _colorMtxMetaData.TryCreateBitmap(rect);
				}

				Utils.AddMetaDataToImage(_bmpMetaData, metadata, gray.Width);
				_colorMtxMetaDataSmall.Load(ColorMatrixBitmapReader.Instance, _bmpMetaData);
				_colorMtxMetaDataSmall.CopyTo(gray, new Dalledor.Primitives.Rectangle(0, 0, rect.Width, rect.Height), rect.X, rect.Y);
			}
		}
		#endregion
	}
}
