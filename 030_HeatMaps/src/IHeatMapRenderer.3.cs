/*
 * Declares how a Bitmap is produced, either from a MotionActivity<double> or from a Size alone,
 * with each call also taking a double.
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
using System.Drawing;
using System.Xml.Serialization;
using HeatMaps.Logic;

public interface IHeatMapRenderer
{
	Bitmap RenderActivity(
		MotionActivity<double> p0,
		double p1
	);

	/// <summary>
	/// Builds its Bitmap without any MotionActivity input.
	/// </summary>
	Bitmap RenderEmpty(
		Size p0,
		double p1
	);
}
