/*
 * Renders a people-counting report as a bitmap bar chart. CreateBitmap casts the settings and
 * data, paints a white background, and derives a per-slot width and a pixels-per-count scale. It
 * then draws the legend, the horizontal grid with value labels, and paired enter/exit bars with
 * time labels. Aggregated Samples take precedence; when that list is empty, RawSamples are
 * converted by ReportCalculator.ToSamples and drawn the same way. Colors, font and pen are static
 * and built once, while _slotWidth and _yScale are per-instance and must be set by CreateBitmap
 * before any drawing method reads them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Gardalor.ScheduledReports;
using Localization;
using Strings = Localization.Strings;
using PeopleCounting.Common;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

internal sealed class PeopleCountingReportImageData
{
	private const int LeftMargin = 50;
	private const int TopMargin = 70;
	private const int BottomMargin = 45;
	private const int LegendBoxHeight = 10;
	/// <summary>
	/// Shared drawing resources, filled by InitializeResources only on the first construction.
	/// </summary>
	private static Color _enterColor;
	private static Color _exitColor;
	private static Font _font;
	private static Pen _axisPen;
	private static System.Windows.Media.Color _enterMediaColor;
	private static System.Windows.Media.Color _exitMediaColor;
	private static System.Windows.Media.Color _axisMediaColor;
	/// <summary>
	/// Horizontal pixels per sample and vertical pixels per count, assigned in CreateBitmap and
	/// read by DrawBars and DrawAxes.
	/// </summary>
	private float _slotWidth = 1f;
	private double _yScale = 1;

	public PeopleCountingReportImageData()
	{
		// _initialized is static, so later instances reuse the resources built by the first one.
		if (_initialized)
			return;

		InitializeResources();
		_initialized = true;
	}

	public Bitmap CreateBitmap(IScheduledReportSettings settings, object reportData, Size size)
	{
		ReportData data = (ReportData) reportData;
		PeopleCountingScheduledReportSettings pc = (PeopleCountingScheduledReportSettings) settings;

		Bitmap bitmap = new Bitmap(size.Width, size.Height);

		using (Graphics g = Graphics.FromImage(bitmap))
		{
			SolidBrush whiteBrush = new SolidBrush(Color.White);
			Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
			g.FillRectangle(whiteBrush,
				rect);

			// Same precedence as the drawing branch below: aggregated samples when any exist,
			// otherwise raw slots.
			int count = data.Samples.Count > 0 ? data.Samples.Count : data.RawSamples.Count;
			// The 100 pixels are LeftMargin on each side, matching the plot frame DrawAxes draws.
			// Example: width 1000 and 24 samples give 900 / 24 = 37.5 pixels per slot.
			_slotWidth = (float)(size.Width - 100) / count;
			// Only the area between the top and bottom margins is scaled. Example: height 400
			// leaves 285 pixels, and a largest count of 57 gives 5 pixels per count.
			_yScale = ReportCalculator.GetYScale(data, size.Height - TopMargin - BottomMargin);
			DrawLegend(g);
			DrawAxes(bitmap.Size, data, g);
			if (data.Samples.Count > 0)
				DrawSamples(bitmap.Size, data.Samples, pc, g);
			else
				DrawRawSamples(bitmap.Size, data.RawSamples, pc, g);
		}

		return bitmap;
	}

	static void InitializeResources()
	{
		// Each hex string is parsed by the WPF ColorConverter and copied channel by channel into a
		// System.Drawing color with full alpha; if a conversion returns null, that media color
		// keeps its default value.
		var enterColor = System.Windows.Media.ColorConverter.ConvertFromString("#FF0094D1");
		if (enterColor != null)
			_enterMediaColor = (System.Windows.Media.Color)enterColor;
		
		var exitColor = System.Windows.Media.ColorConverter.ConvertFromString("#FFE84D30");
		if (exitColor != null)
			_exitMediaColor = (System.Windows.Media.Color)exitColor;
		
		var axisColor = System.Windows.Media.ColorConverter.ConvertFromString("#FF364050");
		if (axisColor != null)
			_axisMediaColor = (System.Windows.Media.Color)axisColor;

		_enterColor = Color.FromArgb(255, _enterMediaColor.R, _enterMediaColor.G, _enterMediaColor.B);
		_exitColor = Color.FromArgb(255, _exitMediaColor.R, _exitMediaColor.G, _exitMediaColor.B);
		_axisPen = new Pen(Color.FromArgb(255, _axisMediaColor.R, _axisMediaColor.G, _axisMediaColor.B));
		_font = new Font("Open Sans", 13f, GraphicsUnit.Pixel);
	}

	private static void DrawLegend(Graphics t)
	{
		SolidBrush entrySeriesBrush = new SolidBrush(_enterColor);
		SolidBrush exitSeriesBrush = new SolidBrush(_exitColor);

		int height = LegendBoxHeight;
		// The swatch is offset 5 pixels below the label's top to line up with the 13-pixel text,
		// and the second entry sits 18 pixels lower.
		t.FillRectangle(entrySeriesBrush, new Rectangle(5, height + 5, 20, LegendBoxHeight));
		t.DrawString(string.Format("{0}", Strings.Plugins.PeopleCounting.GUI.Report.EnterSeries), _font,
			Brushes.Black, 30, height);
		height += 18;

		t.FillRectangle(exitSeriesBrush, new Rectangle(5, height + 5, 20, LegendBoxHeight));
		t.DrawString(string.Format("{0}", Strings.Plugins.PeopleCounting.GUI.Report.ExitSeries), _font,
			Brushes.Black, 30, height);
	}

	private void DrawSamples(Size size, IReadOnlyList<CountSample> series,
		PeopleCountingScheduledReportSettings settings, Graphics t)
	{
		DrawBars(size, series, settings, t, true);
	}

	private void DrawRawSamples(Size size, List<TimeSlotCounts> series,
		PeopleCountingScheduledReportSettings settings, Graphics t)
	{
		// Raw slots become samples whose start and end are both the slot end, so their labels show
		// slot end times.
		var newSeries = ReportCalculator.ToSamples(series);
		DrawBars(size, newSeries, settings, t, false);
	}

	private void DrawBars(Size size,
		IReadOnlyList<CountSample> series, PeopleCountingScheduledReportSettings settings,
		Graphics t, bool leaveGap)
	{
		int width = size.Width;
		int height = size.Height;
		int widthEntrySeriesAdditional = Math.Max((int) (_slotWidth * 0.25), 1);
		// Aggregated samples lose a quarter slot (at least one pixel), half on each side, to
		// separate neighbours. Example: a 40-pixel slot gives a gap of 10, so the enter bar starts
		// at posX + 5, both bars are 15 wide, and they end at posX + 35.
		int widthEntrySeries = leaveGap ? widthEntrySeriesAdditional : 0;

		SolidBrush entrySeriesBrush = new SolidBrush(_enterColor);
		SolidBrush exitSeriesBrush = new SolidBrush(_exitColor);

		string pattern = ReportCalculator.GetDateFormat(settings);
		string secondLinePattern = ReportCalculator.GetTimeFormat(settings);
		string prevSubDateString = "";

		// The first formatted label serves as a sample width for deciding how many labels fit
		// along the axis.
		var dateString = series[0].EndTime.ToLocalTime().ToString(pattern);

		var size1 = t.MeasureString(dateString, _font);
		int textsPerRow = (int) ((width - 100) / size1.Width);
		// Only every textsStep-th slot is labelled. Example: 900 free pixels and 60-pixel labels
		// give 15 per row, so 48 samples give a step of 48 / 15 + 1 = 4.
		int textsStep = series.Count / textsPerRow + 1;

		// The loop runs one step past the last sample, with zero counts, so a closing tick and
		// label mark the end of the final slot.
		for (int i = 0; i <= series.Count; i++)
		{
			int enterCount;
			int exitCount;

			if (i < series.Count)
			{
				enterCount = (int)series[i].EnterCount;
				exitCount = (int)series[i].ExitCount;
			}
			else
			{
				enterCount = 0;
				exitCount = 0;
			}

			int posX = (int) Math.Ceiling(i * _slotWidth) + LeftMargin;
			int x1 = posX + widthEntrySeries / 2;
			int w1 = (int) (_slotWidth / 2) - widthEntrySeries / 2;

			// The bar spans from one pixel below its scaled top down to the baseline at height -
			// BottomMargin, so enterBar.Bottom is the baseline the ticks hang from.
			Rectangle enterBar = new Rectangle(x1,
				height - BottomMargin - (int) (enterCount * _yScale) + 1,
				w1,
				(int) (enterCount * _yScale) - 1);

			int x2 = enterBar.Right;
			int w2 = (int) (_slotWidth / 2) - widthEntrySeries / 2;

			Rectangle exitBar = new Rectangle(x2,
				height - BottomMargin - (int) (exitCount * _yScale) + 1,
				w2,
				(int) (exitCount * _yScale) - 1);
			
			t.FillRectangle(entrySeriesBrush, enterBar);
			t.FillRectangle(exitSeriesBrush, exitBar);

			// Every slot gets a 2-pixel tick; labelled slots get a longer 5-pixel one below.
			t.DrawLine(_axisPen, posX, enterBar.Bottom, posX, enterBar.Bottom + 2);

			if (i % textsStep != 0)
				continue;

			t.DrawLine(_axisPen, posX, enterBar.Bottom, posX, enterBar.Bottom + 5);

			// Labels use each slot's start time; the extra final step uses the last sample's end
			// time.
			string subDateString;
			if (i < series.Count)
				subDateString = series[i].StartTime.ToLocalTime().ToString(pattern);
			else
				subDateString = series[i - 1].EndTime.ToLocalTime().ToString(pattern);

			var size2 = t.MeasureString(subDateString, _font);
			// Centred under the tick.
			t.DrawString(subDateString, _font, Brushes.Black, posX - size2.Width / 2, enterBar.Bottom + 7);
			
			// An empty second-line pattern means no second line; with hourly aggregation it is the
			// date, drawn only when it differs from the last one printed, so each day is shown
			// once.
			if (secondLinePattern == "")
				continue;


			string secondLineString;
			if (i < series.Count)
				secondLineString = series[i].StartTime.ToLocalTime().ToString(secondLinePattern);
			else
				secondLineString = series[i - 1].EndTime.ToLocalTime().ToString(secondLinePattern);

			if (secondLineString == prevSubDateString)
				continue;

			t.DrawString(secondLineString, _font, Brushes.Black, posX - size2.Width / 2, enterBar.Bottom + 21);
			prevSubDateString = secondLineString;
		}
	}

	private void DrawAxes(Size size, ReportData data, Graphics t)
	{
		// The grid step follows the largest count. Example: max 240 gives step 50 and lines at 0,
		// 50, 100, 150 and 200.
		int max = data.Samples.Count > 0 ? ReportCalculator.GetMaxSampleCount(data) : ReportCalculator.GetMaxRawCount(data);
		int step;
		if (max < 10) step = 1;
		else if (max < 50) step = 5;
		else if (max < 100) step = 10;
		else if (max < 300) step = 50;
		else if (max < 1000) step = 100;
		else if (max < 10000) step = 1000;
		else step = 5000;

		int value = 0;
		int limit = 0;

		// A do-while draws the zero line even when max is 0.
		do
		{
			limit = size.Height - (int)(value * _yScale) - BottomMargin;
			t.DrawLine(_axisPen, LeftMargin, limit, size.Width - LeftMargin, limit);
			t.DrawString(value.ToString(), _font, Brushes.Black, 5, limit - 5);
			value += step;
		} while (value <= max);

		// The maximum gets its own label unless it would land within 15 pixels of the last grid
		// label.
		int currentHeight = size.Height - (int)(max * _yScale) - BottomMargin;

		if (limit - currentHeight > 15)
			t.DrawString(max.ToString(), _font, Brushes.Black, 5, currentHeight - 5);

		// Frame around the plot area.
		t.DrawRectangle(_axisPen, LeftMargin, TopMargin, size.Width - 100, size.Height - BottomMargin - TopMargin);
	}

	private static bool _initialized = false;
}

/// <summary>
/// One time slot's enter and exit totals; the implicit conversion to TimeSlotCounts drops Marker.
/// </summary>
internal sealed class CountSample
{
	public DateTime StartTime { get; set; }

	public DateTime EndTime { get; set; }

	public long EnterCount { get; set; }

	public long ExitCount { get; set; }

	public long Marker { get; set; }


	public CountSample()
	{
	}

	public CountSample(DateTime startTime, DateTime endTime, long enterCount, long exitCount, long marker)
	{
		StartTime = startTime;
		EndTime = endTime;
		EnterCount = enterCount;
		ExitCount = exitCount;
		Marker = marker;
	}

	public static implicit operator TimeSlotCounts(CountSample sample)
	{
		return new TimeSlotCounts(sample.StartTime,
			sample.EndTime, sample.EnterCount, sample.ExitCount);
	}
}

internal static class ReportCalculator
{
	/// <summary>
	/// Returns 0 instead of dividing when every count is zero, which puts all bars on the baseline.
	/// </summary>
	public static double GetYScale(ReportData data, int size)
	{
		int height = data.Samples.Count > 0 ? GetMaxSampleCount(data) : GetMaxRawCount(data);
		if (height == 0) return 0;
		return (double) size / height; 
	}

	/// <summary>
	/// Largest single enter or exit value, not a sum, narrowed from long to int.
	/// </summary>
	public static int GetMaxSampleCount(ReportData data) 
	{
		int max = 0;
		var series = data.Samples;
		foreach (var serie in series)
		{
			if (serie.EnterCount > max) max = (int)serie.EnterCount; 
			if (serie.ExitCount > max) max = (int)serie.ExitCount;
		}

		return max;
	}

	/// <summary>
	/// Minute slots show clock time, hour slots the hour plus a localized hour label, and all
	/// others day and month. For en-US a backslash precedes the label so its first character is
	/// taken literally by the format.
	/// </summary>
	public static string GetDateFormat(PeopleCountingScheduledReportSettings settings)
	{
		string format;
		switch (settings.AgregatePeriodType)
		{
			case CommonTools.ScheduledReports.PeriodType.Minute:
				format = "HH:mm";
				break;
			case CommonTools.ScheduledReports.PeriodType.Hour:
				format = LocalizationManager.Instance.CurrentLanguage.Name == "en-US" ? "H\\" + Strings.GUI.Tracker.MainWindowPC.HourLabel : "H" + Strings.GUI.Tracker.MainWindowPC.HourLabel;
				break;
			default:
				format = "d MMM";
				break;
		}

		return format;
	}

	/// <summary>
	/// Gives the date for hourly reports; the empty result for other periods tells DrawBars to skip
	/// the second line.
	/// </summary>
	public static string GetTimeFormat(PeopleCountingScheduledReportSettings settings)
	{
		string format;
		switch (settings.AgregatePeriodType)
		{
			case CommonTools.ScheduledReports.PeriodType.Minute:
				format = "";
				break;
			case CommonTools.ScheduledReports.PeriodType.Hour:
				format = "d MMM";
				break;
			default:
				format = "";
				break;
		}

		return format;
	}

	public static int GetMaxRawCount(ReportData data)
	{
		int max = 0;
		var series = data.RawSamples;
		foreach (var serie in series)
		{
			if (serie.InCount > max) max = (int)serie.InCount; 
			if (serie.OutCount > max) max = (int)serie.OutCount;
		}

		return max;
	}

	/// <summary>
	/// Marker is always 0 for converted slots.
	/// </summary>
	public static List<CountSample> ToSamples(
		List<TimeSlotCounts> slots)
	{
		List<CountSample> samples = new List<CountSample>();

		foreach (TimeSlotCounts item in slots)
		{
			CountSample sample = new CountSample(item.End,
				item.End, item.InCount,
				item.OutCount, 0);
			samples.Add(sample);
		}

		return samples;
	}
}
