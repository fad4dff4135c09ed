/*
 * Holds the heat map report settings a view binds to and turns them into request and picture
 * parameter objects. Setters for the time window, days of week, periods and day text rebuild the
 * HeatmapText sentence through ChangeHelpText. The time and day setters also set IsRequestUpdated,
 * while the color scheme, scale and threshold setters set IsColorLegendTypeChanged. FillRequest
 * checks the date range, parses the "hours:minutes" strings into HeatMapParameters and raises
 * SettingsWasChanged. Failures are reported through ExeptionOccured rather than thrown.
 * GetHeatMapReportMultiChannelSettings then packs the current settings together with a request and
 * the tool set's readers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Gardalor;
using Gardalor.Events;
using Gardalor.GUI;
using Gardalor.Primitives;
using GUISDK;
using GUISDK.Helpers;
using HeatMaps.Logic;

namespace HeatMaps.GUI.Report
{
	[Serializable]
	public class HeatMapsReportSettingsViewModel : BaseViewModel
	{
		private readonly IPluginClientToolSet _pluginClientToolSet;

		/// <summary>
		/// Setters run before _pluginClientToolSet is stored, which works because none of them uses
		/// it. DaysOfWeekCombo is still null during construction, and ChangeHelpText tolerates that
		/// through its null-conditional call.
		/// </summary>
		public HeatMapsReportSettingsViewModel(IPluginClientToolSet pluginClientToolSet)
		{
			if (pluginClientToolSet == null)
				throw new ArgumentNullException("pluginClientToolSet");

			IsReportGenerationEnabled = true;
			ColorLegendType = ImageColorScheme.BlueGreenYellowRed;
			Opacity = OpacityTypes.Medium;
			IsShowLegend = true;
			IsShowHeader = true;
			ScaleType = Scale.Linear;
			LogarithmicScaleBase = 3.9;
			MinActivityValue = 0;
			IsRequestUpdated = true;
			NormMode = NormMode.Coord;
			EndPeriod = DateTime.Now;
			StartPeriod = DateTime.Now.AddMinutes(-1);
			// Built only here from the initial scheme, scale and opacity; nothing in this class
			// rebuilds it when those properties change later.
			HmImageGenerator = new HeatMapImageGenerator(ColorLegendType, ScaleType, OpacityLookup.HMOpacity(Opacity), 0);
			ReportSize = new Size { Width = 800, Height = 600 };
			_pluginClientToolSet = pluginClientToolSet;
			// The first and last entries of the list become the default lower and upper times, and
			// each assignment refreshes the help text.
			TimeValues = new ObservableCollection<string>(ReportSettingsHelper._30minsTime());
			TimeMinValue = TimeValues.First();
			TimeMaxValue = TimeValues.Last();
			ChangeHelpText();
		}

		public event Action<HeatMapsReportSettingsViewModel> SettingsWasChanged;
		public event Action<string> ExeptionOccured;

		#region Properties

		/// <summary>
		/// Set by the constructor and by the time and day setters; nothing in this class clears it.
		/// </summary>
		public bool IsRequestUpdated { get; set; }

		public bool IsColorLegendTypeChanged { get; set; }

		public double LogarithmicScaleBase { get; set; }

		public Size ReportSize { get; private set; }

		public HeatMapImageGenerator HmImageGenerator { get; private set; }

		#endregion

		#region View Properties

		#region Lists

		public List<ImageColorScheme> ScaleTemplates
		{
			get { return Enum.GetValues(typeof(ImageColorScheme)).Cast<ImageColorScheme>().ToList(); }
		}

		public List<OpacityTypes> Opacities
		{
			get { return Enum.GetValues(typeof(OpacityTypes)).Cast<OpacityTypes>().ToList(); }
		}

		public List<Scale> Scales
		{
			get { return Enum.GetValues(typeof(Scale)).Cast<Scale>().ToList(); }
		}

		public List<NormMode> NormModes
		{
			get { return Enum.GetValues(typeof(NormMode)).Cast<NormMode>().ToList(); }
		}

		#endregion

		#region Time

		public ObservableCollection<string> TimeValues
		{
			get { return NotifyPropertyGet(() => TimeValues); }
			set { NotifyPropertySet(() => TimeValues, value); }
		}


		/// <summary>
		/// Takes the part before the first colon, so "08:30" gives 8 here and 30 from
		/// TimeMinMinutes. A non-numeric part throws FormatException, which FillRequest catches.
		/// </summary>
		public int TimeMinHours
		{
			get
			{
				return Int32.Parse(TimeMinValue.Split(':')[0]);
			}
		}

		public int TimeMinMinutes
		{
			get
			{
				return Int32.Parse(TimeMinValue.Split(':')[1]);
			}
		}

		public int TimeMaxHours
		{
			get
			{
				return Int32.Parse(TimeMaxValue.Split(':')[0]);
			}
		}

		public int TimeMaxMinutes
		{
			get
			{
				return Int32.Parse(TimeMaxValue.Split(':')[1]);
			}
		}


		public string TimeMinValue
		{
			get { return NotifyPropertyGet(() => TimeMinValue); }
			set
			{
				NotifyPropertySet(() => TimeMinValue, value);
				IsRequestUpdated = true;
				ChangeHelpText();
			}
		}

		public string TimeMaxValue
		{
			get { return NotifyPropertyGet(() => TimeMaxValue); }
			set
			{
				NotifyPropertySet(() => TimeMaxValue, value);
				IsRequestUpdated = true;
				ChangeHelpText();
			}
		}

		#endregion

		#region DayOfWeeks

		public SelectableObjectDayOfWeekItems DaysOfWeekCombo
		{
			get { return NotifyPropertyGet(() => DaysOfWeekCombo); }
			set
			{
				NotifyPropertySet(() => DaysOfWeekCombo, value);
				IsRequestUpdated = true;
				ChangeHelpText();
			}
		}
		#endregion

		#region Layers/Colors

		/// <summary>
		/// The flag reaches the output as IsColorUpdated and stays true once set, since this class
		/// never resets it.
		/// </summary>
		public ImageColorScheme ColorLegendType
		{
			get { return NotifyPropertyGet(() => ColorLegendType); }
			set
			{
				NotifyPropertySet(() => ColorLegendType, value);
				IsColorLegendTypeChanged = true;
			}
		}

		public OpacityTypes Opacity
		{
			get { return NotifyPropertyGet(() => Opacity); }
			set { NotifyPropertySet(() => Opacity, value); }
		}
		#endregion


		public bool IsShowHeader
		{
			get { return NotifyPropertyGet(() => IsShowHeader); }
			set { NotifyPropertySet(() => IsShowHeader, value); }
		}

		public bool IsShowLegend
		{
			get { return NotifyPropertyGet(() => IsShowLegend); }
			set { NotifyPropertySet(() => IsShowLegend, value); }
		}

		public Scale ScaleType
		{
			get { return NotifyPropertyGet(() => ScaleType); }
			set
			{
				IsColorLegendTypeChanged = true;
				NotifyPropertySet(() => ScaleType, value);
			}
		}

		public bool IsReportGenerationEnabled
		{
			get { return NotifyPropertyGet(() => IsReportGenerationEnabled); }
			set { NotifyPropertySet(() => IsReportGenerationEnabled, value); }
		}

		public double MinActivityValue
		{
			get { return NotifyPropertyGet(() => MinActivityValue); }
			set
			{
				IsColorLegendTypeChanged = true;
				NotifyPropertySet(() => MinActivityValue, value);
			}
		}

		public NormMode NormMode
		{
			get { return NotifyPropertyGet(() => NormMode); }
			set { NotifyPropertySet(() => NormMode, value); }
		}

		public ObservableCollection<ExtendedText> HeatmapText
		{
		    get { return NotifyPropertyGet(() => HeatmapText); }
			set { NotifyPropertySet(() => HeatmapText, value); }
		}

		public string DayOfWeeksText
		{
			get { return NotifyPropertyGet(() => DayOfWeeksText); }
			set
			{
				NotifyPropertySet(() => DayOfWeeksText, value);
				ChangeHelpText();
			}
		}

		public DateTime StartPeriod
		{
			get { return NotifyPropertyGet(() => StartPeriod); }
			set
			{
				NotifyPropertySet(() => StartPeriod, value);
				ChangeHelpText();
			}
		}

		public DateTime EndPeriod
		{
			get { return NotifyPropertyGet(() => EndPeriod); }
			set
			{
				NotifyPropertySet(() => EndPeriod, value);
				ChangeHelpText();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Copies the current settings into one parameter object: LogarithmicScaleBase becomes
		/// Radius, MinActivityValue becomes Threshold, the grid is always on, and the readers come
		/// from the tool set passed to the constructor.
		/// </summary>
		public CameraFieldOfViewPictureParameters GetHeatMapReportMultiChannelSettings(List<Guid> checkedChannels, HeatMapParameters request, Size reportSize, HeatMapImageGenerator hmImageGenerator)
		{
			return new CameraFieldOfViewPictureParameters
				{
					IsShowHeader = IsShowHeader,
					IsShowLegend = IsShowLegend,
					IsShowGrid = true,
					IsColorUpdated = IsColorLegendTypeChanged,
					ColorScheme = ColorLegendType,
					Opacity = Opacity,
					ScaleType = ScaleType,
					Radius = LogarithmicScaleBase,
					Threshold = MinActivityValue,
					CameraIds = checkedChannels,
					Query = request,
					ImageSize = ReportSize,
					Style = HmImageGenerator,
					ArchiveEventsReader = _pluginClientToolSet.ArchiveEventsReader,
					ConfigReader = _pluginClientToolSet.ConfigReader,
					NormalizationMode = NormMode
				};
		}

		/// <summary>
		/// Hours of the time strings become FromHour and ToHour, and their minutes become
		/// MinimumDuration and MaximumDuration. For example, "08:30" and "17:00" give FromHour 8,
		/// ToHour 17, MinimumDuration 30 and MaximumDuration 0. Callers get null on either failure
		/// path.
		/// </summary>
		public HeatMapParameters FillRequest(Guid currentDisplayedChannel, List<Guid> checkedChannels, DateTime startUtc, DateTime endUtc)
		{
			try
			{
				// The comparison is strict, so equal start and end times pass.
				if (startUtc > endUtc)
				{
					RaiseExeptionOccured(
                        Localization.Strings.Plugins.HeatMaps.BeginTimeMoreThanFinishTime);
					return null;
				}
				var request = new HeatMapParameters();

				request.ChannelId = currentDisplayedChannel;

				request.FromTime = startUtc;
				request.ToTime = endUtc;
				request.FromHour = TimeMinHours;
				request.ToHour = TimeMaxHours;
				request.MinimumDuration = TimeMinMinutes;
				request.MaximumDuration = TimeMaxMinutes;
				request.DaysOfWeek = ReportSettingsHelper.ToArray(DaysOfWeekCombo);
				request.ChannelIds = checkedChannels;
				
				// Reached only after every field is filled without a parse error, so handlers are
				// not told about rejected settings.
				if(SettingsWasChanged != null)
				    SettingsWasChanged(this);
				
				return request;
			}
			catch (FormatException e)
			{
				// The user gets a localized message, the exception is logged, and the caller sees
				// null just as for a reversed range.
				RaiseExeptionOccured(
                    Localization.Strings.Plugins.HeatMaps.HeatMapWrongRequestSettings);
				ErrorLogger.Log(e, "FillRequest");
				return null;
			}
		}

		/// <summary>
		/// Rebuilds the whole sentence on each call: it clears the collection, then appends eleven
		/// pieces that alternate plain text with link-styled values, ending with a period piece.
		/// Dates use ToShortDateString, so the time of day is not shown.
		/// </summary>
		private void ChangeHelpText()
		{
			// Created lazily on the first call, which happens during construction; later calls
			// reuse the same collection, so bound controls keep one instance.
			if (HeatmapText == null)
				HeatmapText = new ComboWithCheckBoxesItems<ExtendedText>();

			HeatmapText.Clear();

			HeatmapText.Add(new ExtendedText(Localization.Strings.Plugins.HeatMaps.GUI.Report.HeatMapText1, TextType.Text));
			HeatmapText.Add(new ExtendedText(StartPeriod.ToShortDateString(), TextType.Link));
			HeatmapText.Add(new ExtendedText(Localization.Strings.Plugins.HeatMaps.GUI.Report.HeatMapText2, TextType.Text));
			HeatmapText.Add(new ExtendedText(EndPeriod.ToShortDateString(), TextType.Link));
			HeatmapText.Add(new ExtendedText(Localization.Strings.Plugins.HeatMaps.GUI.Report.HeatMapText3, TextType.Text));
			// A null combo yields a null string instead of an exception.
			HeatmapText.Add(new ExtendedText(DaysOfWeekCombo?.ToString(), TextType.Link));
			HeatmapText.Add(new ExtendedText(Localization.Strings.Plugins.HeatMaps.GUI.Report.HeatMapText4, TextType.Text));
			HeatmapText.Add(new ExtendedText(TimeMinValue, TextType.Link));
			HeatmapText.Add(new ExtendedText(Localization.Strings.Plugins.HeatMaps.GUI.Report.HeatMapText5, TextType.Text));
			HeatmapText.Add(new ExtendedText(TimeMaxValue, TextType.Link));
			HeatmapText.Add(new ExtendedText(".", TextType.Line));
		}

		/// <summary>
		/// Raising with no subscribers does nothing.
		/// </summary>
		private void RaiseExeptionOccured(string message)
		{
			if (ExeptionOccured != null)
				ExeptionOccured(message);
		}

		#endregion
	}
}
