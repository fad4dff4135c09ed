/*
 * Runs the accumulator as a video-analysis plugin. For each frame it limits samples to 25 per
 * second, accumulates the motion map, and raises a JPEG display event when one is due and display
 * is on, then raises a data-dump event every five minutes. Commands from the host change the color
 * scheme, the scale or the display flag and force a fresh image, and SetSettings shows a modal
 * dialog to edit the settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using HeatMaps;
using HeatMaps.Logic;

[PluginHasSettings]
[PluginGUILocalizedName("Plugins.HeatMaps.HeatMapPluginName")]
[Guid("EDF48EE0-78B0-45C0-93A0-98E739996124")]
public class HeatMapPlugin : VideoAnalyst
{
	private HeatMapAccumulator _heatMapProcessor;
	private HeatMapDataStore _databaseDump;
	/// <summary>
	/// Forces a render on the next Process call regardless of the display interval; it is cleared
	/// only after a render attempt made while display is on.
	/// </summary>
	private bool _needToSendNewFlowImage;
	/// <summary>
	/// Gates the display events; SetShowOnScreen sets it.
	/// </summary>
	private bool _saveHMData;

	public bool SupportsSettings
	{
		get { return true; }
	}

	public override void Initialize(Guid videoAnalysisID, IPluginAnalystToolSet videoAnalysisHost, PluginEnvironment env)
	{
		_heatMapProcessor = new HeatMapAccumulator();
		_needToSendNewFlowImage = true;
		_saveHMData = false;
		// When the settings are of another type, the decay stays at its default of 10 s and no
		// data store is created.
		if (!(env.pluginSettings.channelSpecificSettings is HeatMapChannelSpecificSettings settings))
			return;
		_heatMapProcessor.SetDecayTime(settings.DecayTime);
		if (settings.IsSaveHMData)
			_databaseDump = new HeatMapDataStore(videoAnalysisHost.ConfigReader,
				videoAnalysisHost.ArchiveEventsReader);
	}

	public override void Process(ImageData img, MotionMap map, BackgroundImage background)
	{
		var curTime = img.Timestamp;
		var readyForMotionProcess = _heatMapProcessor.TryAccumulateSample(curTime);
		// Returns early only when no sample is due and no image is forced, so a forced image still
		// reaches the display and dump steps.
		if (!readyForMotionProcess && !_needToSendNewFlowImage)
			return;
		if (map != null && readyForMotionProcess)
			_heatMapProcessor.Accumulate(map);
		// IsShowDue is evaluated first and moves its timestamp forward even when display is off.
		if (_heatMapProcessor.IsShowDue(curTime)
		    || _needToSendNewFlowImage)
		{
			if (_saveHMData)
			{
				using (var imageToShow = _heatMapProcessor.RenderJpeg())
				{
					if (imageToShow != null)
					{
						var showOnScreenEvent = new HeatMapShowOnScreenEvent(imageToShow);
						GenerateEvent(showOnScreenEvent, false);
					}
				}
				_needToSendNewFlowImage = false;
			}
		}

		// The dump is checked on every call that gets this far, whether or not an image was shown.
		if (!_heatMapProcessor.ReadyForDbDump(curTime))
			return;
		var resMmtm = _heatMapProcessor.ExportActivity(curTime);
		if (resMmtm == null)
			return;
		var evTruckEvent = new HeatMapDbDumpEvent(resMmtm);
		GenerateEvent(evTruckEvent, false);
	}

	public void SetColorScheme(ImageColorScheme imageColorScheme)
	{
		_heatMapProcessor.ColorScheme = imageColorScheme;
		_needToSendNewFlowImage = true;
	}

	public void SetScale(Scale scaleType)
	{
		_heatMapProcessor.ScaleType = scaleType;
		_needToSendNewFlowImage = true;
	}

	public void SetShowOnScreen(bool needToShow)
	{
		_saveHMData = needToShow;
		if (_saveHMData)
			_needToSendNewFlowImage = true;
	}

	public override object ProcessCommand(object data)
	{
		if (data is HeatMapChangeColorSchemeCommand changeColorScheme)
		{
			SetColorScheme(changeColorScheme.Scheme);
		}
		if (data is HeatMapChangeScaleCommand changeScale)
		{
			SetScale(changeScale.Scale);
		}
		if (data is HeatMapChangeShowCommand showOnScreen)
		{
			SetShowOnScreen(showOnScreen.Show);
		}
		return null;
	}

	public override void Dispose()
	{
		if (_databaseDump != null)
			_databaseDump.Shutdown();
		_databaseDump?.Shutdown();
	}


	public override PluginSettings SetSettings(Guid videoAnalysisId, ISettingsHost hostApplication, PluginSettings input)
	{
		var channelSpecificSettings = input.channelSpecificSettings as HeatMapChannelSpecificSettings;
		var generalSettings = input.generalSettings as HeatMapGeneralSettings;

		var settingsWindow = new HeatMapSettingsWindow(videoAnalysisId, channelSpecificSettings,
			generalSettings, hostApplication)
		{
			Owner = Application.Current?.Windows.OfType<Window>()
				.SingleOrDefault(x => x.IsActive)
		};

		var dialogResult = settingsWindow.ShowDialog();
		// ShowDialog returns a nullable bool; only true produces new settings, and otherwise the
		// input is returned unchanged.
		if (dialogResult != null && (bool) dialogResult)
		{
			return new PluginSettings
			{
				generalSettings = new HeatMapGeneralSettings(settingsWindow.GetGeneralSettings()),
				channelSpecificSettings =
					new HeatMapChannelSpecificSettings(settingsWindow.GetChannelSettings())
			};
		}
		return input;
	}

	/// <summary>
	/// Reads external settings from the file, maps them and binary-serializes the result; an empty
	/// array is returned when the mapping gives null.
	/// </summary>
	public byte[] SerializeSettings(string filePath)
	{
		var settings = HeatMapSettingsMapper.ToLogicSettings(
			SettingsSerializer.Deserialize<HeatMapSettingsExternal>(filePath));
		if (settings == null)
			return new byte[0];

		using (var stream = new MemoryStream())
		{
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			formatter.Serialize(stream, settings);
			return stream.ToArray();
		}
	}
}
