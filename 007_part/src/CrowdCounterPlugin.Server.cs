/*
 * Counts people in the configured zones of a video channel and turns the counts into host events.
 * Initialize builds the perspective mapper, the zone list and three detectors from the channel
 * settings. Process admits a frame at most every three seconds and hands it to _ProcessFrame.
 * There each ready detector produces per-zone counts, ResultMerger combines them, and the combined
 * total is fed back to detectors that are still calibrating. Each pass then raises a count event,
 * per-zone alert or notice events limited by a ten-second interval per zone, possibly a calm
 * event, and a visualisation event with each zone's count and limits.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.IO;
using Gardalor;
using Gardalor.Analysis;
using System.Collections.Generic;
using System.Windows;
using Gardalor.RealTimeFrameProviding;
using CrowdCounter.Common;
using Localization;
using Strings = Localization.Strings;
using ImageData = Gardalor.ImageData;

[Guid("65051ABD-6493-4078-A187-628A1E04FCEF")]
[PluginGUILocalizedName("Plugins.CrowdCounter.CrowdCounterPluginName")]
[PluginHasSettings]
public class CrowdCounterPlugin : VideoAnalyst
{
	private PerspectiveMapper _perspectiveProvider;
	/// <summary>
	/// Copy of the configured zones taken at initialization; index i here, in
	/// _alertSettings.DetectionAreas, in _lastAlertFireTime and in the result arrays refers to the
	/// same zone.
	/// </summary>
	private List<DetectZoneDef> _detectionAreas;
	private CrowdCounterMode _mode;
	private CrowdCounterSettings _alertSettings;
	private CountStore _counterCnn;
	private List<CrowdDetector> _alertCounters;
	private const int MinProcessIntervalSeconds = 3;
	private DateTime _prevTime;
	private DateTime[] _lastAlertFireTime;
	private DateTime _lastCommonStatusFireTime;

	public override void Initialize(Guid aPluginId, IPluginAnalystToolSet toolset, PluginEnvironment pluginEnvironment)
	{
		// Falls back to default settings when the channel carries none or carries another type;
		// the channel's perspective is then written onto that same object, becoming null when the
		// channel has no perspective settings.
		var couterSet = pluginEnvironment.pluginSettings.channelSpecificSettings as
			CrowdCounter.Common.CrowdCounterSettings ?? CrowdCounter.Common.CrowdCounterSettings.DefaultSettings();
		couterSet.PerspectiveSettings = pluginEnvironment.channelSettings.perspectiveSettings?.ToNewPerspectiveSettings();
		_perspectiveProvider = new PerspectiveMapper(couterSet.PerspectiveSettings);
		_detectionAreas = new List<DetectZoneDef>(couterSet.DetectionAreas);
		_mode = couterSet.Mode;
		_alertSettings = couterSet;

		_prevTime = DateTime.Now;
		_lastAlertFireTime = new DateTime[_alertSettings.DetectionAreas.Count];
		for(int i=0; i<_alertSettings.DetectionAreas.Count; i++)
			_lastAlertFireTime[i] = DateTime.MinValue;
		_lastCommonStatusFireTime = DateTime.MinValue;

		var cnnFolder = Path.Combine(HostEnvironment.GetPathFinder().AppPath, PluginFolder, "cc");

		_counterCnn = new CountStore(cnnFolder);


		// The two detectors created by field initializers already exist here, because those run
		// before the constructor; the list order is the order in which counts are calculated and
		// handed to the merger.
		_alertCounters = new List<CrowdDetector> {_counter1, _counterCnn, _counter2};
	}

	private readonly MotionObjectDetector _counter1 = new MotionObjectDetector();
	private readonly DensityDetector _counter2 = new DensityDetector();
	private int _frameCounter = 0;
	private readonly TimeSpan _thresholdNoticeIntrvl = new TimeSpan(0,0,0, 10); //через какое время натификаровать
	private readonly TimeSpan _visualisationNoticeIntrvl = new TimeSpan(0,0,0, 1); //через какое время натификаровать

	public CrowdCounterPlugin()
	{
	}

	public override void Process(ImageData frame, MotionMap motionMap, BackgroundImage backgroundImage)
	{
		// Frames are throttled against _prevTime, which starts at initialization: with frames at
		// 1.0 s, 2.0 s and 3.2 s after the last admitted one, only the 3.2 s frame goes on and
		// resets the clock.
		if(motionMap == null) return;
		DateTime curTime = DateTime.Now;
		TimeSpan duration = curTime - _prevTime;
		if (duration.TotalSeconds < MinProcessIntervalSeconds)
			return;

		_prevTime = curTime;

		this._ProcessFrame(frame, motionMap, backgroundImage);
	}

	private void _ProcessFrame(ImageData frame, MotionMap motionMap, BackgroundImage backgroundImage)
	{
		try
		{
			List<int[]> resList = new List<int[]>(_alertCounters.Count);
			var sw = new Stopwatch();
			sw.Start();
			string before = "";
			foreach (var cynobexCntr in _alertCounters)
			{
				cynobexCntr.UpdatePreCalc(frame, motionMap, _detectionAreas, _perspectiveProvider);
				if (cynobexCntr.IsReady)
				{
					// Locking on the detector keeps this calculation from overlapping any other
					// code that locks the same instance.
					lock (cynobexCntr)
					{
						resList.Add(cynobexCntr.CalcResult(frame, motionMap, _detectionAreas, _perspectiveProvider, _mode, _alertSettings));
					}
					before += "+";
				}
				else
				{
					before += "-";
				}
			}

			var result = ResultMerger.MergeResults(resList, _detectionAreas.Count);
			int resultTotalCnt = 0;
			foreach (var i in result)
				resultTotalCnt += i;


			foreach(var cynobexCntr in _alertCounters)
			{
				// A detector that is not ready recalibrates against the merged total only on
				// passes where the counter is a multiple of its ratio; with a ratio of 3 that is
				// passes 0, 3, 6 and so on.
				if (!cynobexCntr.IsReady && _frameCounter % cynobexCntr.PrecalcRecalcFrequencyRatio == 0)
				{
					lock (cynobexCntr)
					{
						cynobexCntr.StartPreCalculations(frame, motionMap, _detectionAreas, _perspectiveProvider, resultTotalCnt, _mode);
					}
				}
			}

			var dbg_cntTotals = "";
			for (int i = 0; i < _detectionAreas.Count; ++i)
			{
				dbg_cntTotals += i + ":";
				dbg_cntTotals += result[i] + ";";
			}

			sw.Reset();

			CrowdCountEvent cntEvent = new CrowdCountEvent(dbg_cntTotals);
			GenerateEvent(cntEvent, false);

			bool commonStatusIsCalm = true;

			for (int i = 0; i < result.Length; ++i)
			{
				// A zone inside its 10-second interval is skipped and keeps the calm event back;
				// later zones, the visualisation event and the frame counter still go on.
				if (DateTime.Now.Subtract(_lastAlertFireTime[i]) < _thresholdNoticeIntrvl)
				{
					commonStatusIsCalm = false;
					continue;
				}

				// The stamp is set whether or not an event fires, so a zone is checked at most
				// once per ten seconds: with passes three seconds apart, a zone checked at 0 s is
				// next checked at 12 s.
				_lastAlertFireTime[i] = DateTime.Now;

				int overallNum = result[i];
				DetectZoneDef overallZone = _alertSettings.DetectionAreas[i];
				// With CntMed 10 and CntMax 20, a count of 25 raises the alert, 15 raises the
				// notice and 10 raises nothing; only the alert is generated with true as the
				// second argument.
				if (overallNum > _alertSettings.DetectionAreas[i].CntMax)
				{
					var alarmEvent = new CrowdCountAlertEvent(Strings.Plugins.CrowdCounter.AlertMessage) { ZoneName = overallZone.Name, ZoneCnt = overallNum };
					GenerateEvent(alarmEvent, true);
					commonStatusIsCalm = false;
				}
				else if (overallNum > _alertSettings.DetectionAreas[i].CntMed)
				{
					var alarmEvent = new CrowdCountNoticeEvent(Strings.Plugins.CrowdCounter.NoticeMessage);
					GenerateEvent(alarmEvent, false);
					commonStatusIsCalm = false;
				}
			}
			
			// Calm is raised only when every zone was checked in this pass and none passed its
			// CntMed limit.
			if (commonStatusIsCalm)
			{
				var alarmEvent = new CrowdCountCalmEvent(Strings.Plugins.CrowdCounter.CalmMessage);
				GenerateEvent(alarmEvent, false);
			}


			// Process keeps passes at least three seconds apart, so this one-second gate normally
			// lets every pass that reaches it send the visualisation event.
			if (DateTime.Now.Subtract(_lastCommonStatusFireTime) > _visualisationNoticeIntrvl)
			{
				_lastCommonStatusFireTime = DateTime.Now;
				var visEvent = new CrowdCountVisEvent("");
				for(int i=0; i<result.Length; ++i)
				{
					var odzd = new CrowdCountZoneData
					{
						Cnt = result[i],
						ZoneRect = _alertSettings.DetectionAreas[i].Zone,
						MaxCnt = _alertSettings.DetectionAreas[i].CntMax,
						MedCnt = _alertSettings.DetectionAreas[i].CntMed,
						Name = _alertSettings.DetectionAreas[i].Name
					};
					visEvent.Data.Add(odzd);
				}
				GenerateEvent(visEvent, false);
			}
			// The counter advances only when the frame gets this far, so exceptions leave the
			// pre-calculation schedule unchanged.
			System.Threading.Interlocked.Increment(ref _frameCounter);
		}
		catch (Exception e)
		{
			// A failure anywhere in the pass is logged and swallowed; events generated earlier in
			// the same pass have already been sent.
			HostEnvironment.GetLogger().LogException(e, "Ошибка при попытке обработать кадр");
		}
	}

	public override void Dispose()
	{
	}

	public override PluginSettings SetSettings(Guid pluginIdentifier, ISettingsHost settingsHost, PluginSettings settings)
	{
		return settings;
	}


	public override byte[] SerializeSettingsJsonString(string aChannelSettings)
	{
		// JSON channel settings are deserialized by the host serializer, converted by
		// SettingsConverter and written with BinaryFormatter; a null conversion gives an empty
		// array.
		CrowdCounterSettingsSerialized serializedSettings = HostEnvironment.GetSerializer().DeserializeObj<CrowdCounterSettingsSerialized>(aChannelSettings);
		var settings = SettingsConverter.Server2Common(serializedSettings);
		if (settings == null) return new byte[0];
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, settings);
			return stream.ToArray();
		}
	}


	public static string PluginFolder = "Plugins\\CrowdCounter";
}
