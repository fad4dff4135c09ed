/*
 * Picks a text style from an item's width, one way only: above 200 gives the big white style,
 * above 150 the dark medium style, and anything else the small white style. For example, 180 gives
 * DarkMediumTextBlockStyle, and exactly 150 falls to the small style.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GUISDK.Themes;

namespace FaceRecognition.Client.Visualizing
{
	/// <summary>
	/// Конвертер ширины плашки в шрифт
	/// </summary>
	internal class WidthToFontStyleConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var width = (double) value;
			if (width > 200)
				return StyleDictionary.WhiteBigTextBlockStyle;
			if (width>150)
				return StyleDictionary.DarkMediumTextBlockStyle;
			return StyleDictionary.WhiteSmallTextBlockStyle;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
