/*
 * Decides whether the catalog marker is shown, and returns a bool rather than a Visibility. Null
 * input gives null; anything that is not a face item, or an item with catalog editing disabled,
 * gives true; otherwise the result is the item's HasInCatalog.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FaceRecognition.Client.Visualizing
{
	/// <summary>
	/// Конвертер для отображения или скрывания квадратика
	/// </summary>
	class ToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null) 
				return null;

			var faceViewerPanelItemVm = value as FaceViewerPanelItemVm;

			if (faceViewerPanelItemVm == null)
				return true;

			if (faceViewerPanelItemVm.IsEditCatalogDisabled)
				return true;

			return faceViewerPanelItemVm.HasInCatalog;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
