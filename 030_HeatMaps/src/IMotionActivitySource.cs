/*
 * Declares a single query call: given a MotionQuery, an implementer returns a
 * MotionActivity<double>. That is the same type IHeatMapRenderer.RenderActivity takes as input, so
 * one's result can be passed to the other.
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
using Gardalor.Gui.Widgets.TaskProcessing;
using HeatMaps.Logic;

public interface IMotionActivitySource
{
	MotionActivity<double> GetMotionActivity(
		MotionQuery p0
	);
}
