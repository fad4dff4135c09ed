/*
 * Declares a codec contract that reduces a byte array plus a double to one byte.
 */
using Gardalor;
using Gardalor.Common.Windows;
using Gardalor.Gui.Windows;
using Gardalor.Gui.Widgets;
using Gardalor.Gui.Dialogs;
using Gardalor.Gui.Windows.Archiving;
using Gardalor.Gui.Windows.Settings;
using Gardalor.Localization.LocalizationDomains;
using Gardalor.Localization.Windows.Settings;
using Gardalor.Objects;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Bricks = Gardalor.Analysis.Bricks;
using System.Xml.Serialization;

public interface IPixelCodec
{
	/// <summary>
	/// Yields a single byte whatever the length of the input array.
	/// </summary>
	byte Encode(
		byte[] p0,
		double p1
	);
}
