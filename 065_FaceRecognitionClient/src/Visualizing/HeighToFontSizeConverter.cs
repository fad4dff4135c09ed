/*
 * Maps a face item's height to a font size for one-way bindings: above 75 gives the regular size,
 * above 60 the small size, anything else 9. For example, 70 gives SmallFontSize.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GUISDK.Themes;

namespace FaceRecognition.Client.Visualizing
{
	/// <summary>
	/// Конвертер высоты плашки - в размер шрифта
	/// </summary>
	internal class HeighToFontSizeConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var height = (double) value;

			if (height > 75)
				return StyleDictionary.RegularFontSize;
			if (height > 60)
				return StyleDictionary.SmallFontSize;
			return 9;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
