/*
 * Accumulates per-pixel motion maps into two grids: a decaying activity field that is drawn on
 * screen and an integer hit-count field that is exported at intervals. Accumulate sizes both grids
 * from the first map it receives, then blends the new map into the decaying field using the time
 * gap stored by TryAccumulateSample, and adds it to the counts. The time gates compare the
 * caller's timestamp with stored timestamps; TryAccumulateSample, IsShowDue and the two
 * Try...Update methods move their timestamp forward when they pass, while ReadyForDbDump leaves
 * that to ExportActivity. ExportActivity scales the counts to bytes and marks them to be zeroed on
 * the next Accumulate, and RenderJpeg draws the decaying field.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Gardalor.Analysis;
using System.Windows;
using System.Drawing.Imaging;
using System.IO;
using HeatMaps.Logic;

public class HeatMapAccumulator
{
	#region Constants
	/// <summary>
	/// Also used as the movement-fraction threshold in TryUpdateBackground and TryUpdateQuietFrame,
	/// where 0.01 means one percent of the pixels.
	/// </summary>
	private const double TimeAccuracyInSeconds = 0.01;
	#endregion

	#region Fields
	private double _differenceBetweenFramesInSeconds;

	/// <summary>
	/// Stays false until InitializeFields allocates the grids and is true after that, so the grids
	/// are sized only from the first map.
	/// </summary>
	private bool _isFirstIteration;
	/// <summary>
	/// When true, the next CalculateMotionActivityForDb zeroes the counts and Period before adding
	/// the current map; the constructor and ExportActivity set it.
	/// </summary>
	private bool _needToResetDbDump;

	private int _fpsSkipCounter;

	/// <summary>
	/// Export interval checked by ReadyForDbDump against the time of the last ExportActivity.
	/// </summary>
	private readonly TimeSpan _maxTimeDifferenceBetweenTwoMaps = TimeSpan.FromMinutes(5);
	/// <summary>
	/// Samples less than 0.04 s apart are rejected, which caps accumulation at 25 samples per
	/// second.
	/// </summary>
	private readonly TimeSpan _fps25Time = TimeSpan.FromSeconds(0.04);
	private readonly TimeSpan _maxTimeDifferenceBetweenTwoMstmt = TimeSpan.FromHours(6);

	/// <summary>
	/// SetDecayTime sets this to a hundredth of the decay time; for example, 600 s of decay gives a
	/// 6 s display interval.
	/// </summary>
	private TimeSpan _viewFrequency = TimeSpan.FromMilliseconds(100);
	/// <summary>
	/// Decay lifetime in seconds; it stays at 10 until SetDecayTime is called.
	/// </summary>
	private double _decayTime = 10;

	/// <summary>
	/// Values lie between 0 and 1 and are stored row-major at Width*i+j.
	/// </summary>
	private MotionActivity<double> _motionActivityFlow;
	/// <summary>
	/// Counts how many accepted frames had motion at each pixel since the last reset; Period counts
	/// those frames.
	/// </summary>
	private MotionActivity<int> _motionActivityDbDump;

	private readonly ActivityImageGenerator _imageProcessor;

	private ImageColorScheme _colorScheme;
	private Scale _scaleType;

	private DateTime _lastFrameTime;
	private DateTime _lastMotionDetectedTimestamp;
	private DateTime _lastHeatMapSendTimestamp;
	private DateTime _lastMstmtSendTimestamp;

	/// <summary>
	/// Shared by TryUpdateBackground and TryUpdateQuietFrame, so when either one passes, both stay
	/// closed for the next six hours.
	/// </summary>
	private DateTime _timeLastSendToL;

	#endregion

	#region Properties
	/// <summary>
	/// Both setters push the current scheme and scale to the renderer at once.
	/// </summary>
	public ImageColorScheme ColorScheme
	{
		get { return _colorScheme; }
		set
		{
			_colorScheme = value;
			UpdateRenderer(_colorScheme, _scaleType);
		}
	}

	public Scale ScaleType
	{
		get { return _scaleType; }
		set
		{
			_scaleType = value;
			UpdateRenderer(_colorScheme, _scaleType);
		}
	}
	#endregion

	#region Init
	public HeatMapAccumulator()
	{
		_isFirstIteration = false;
		_fpsSkipCounter = 0;

		_colorScheme = ImageColorScheme.BlueGreenYellowRed;
		_scaleType = Scale.Linear;
		_imageProcessor = new HeatMapImageGenerator(_colorScheme, _scaleType,
			OpacityLookup.GetOpacity(OpacityTypes.Medium), 0);

		// All timestamps start at construction time, so the first display and the first export
		// wait a full interval.
		_lastFrameTime = DateTime.UtcNow;
		_lastMotionDetectedTimestamp = DateTime.UtcNow;
		_lastHeatMapSendTimestamp = DateTime.UtcNow;
		_lastMstmtSendTimestamp = DateTime.UtcNow;
		var maxHours = _maxTimeDifferenceBetweenTwoMstmt.TotalHours;
		var deltaInMinutes = TimeAccuracyInSeconds;
		// The gate starts 6 h minus 0.01 h in the past, so the six-hour check opens once more than
		// 0.01 h (36 seconds) has passed since construction.
		_timeLastSendToL = DateTime.UtcNow.AddHours(-maxHours + deltaInMinutes);
		_needToResetDbDump = true;
	}


	private void InitializeFields(MotionMap motionMap)
	{
		var width = motionMap.Width;
		var height = motionMap.Height;
		var size = width * height;

		// Both grids take the size of the map passed in; maps of any other size are skipped later
		// by the size checks.
		_motionActivityFlow = new MotionActivity<double>
		{
			Width = width,
			Height = height,
			Field = new double[size]
		};

		_motionActivityDbDump = new MotionActivity<int>()
		{
			Width = width,
			Height = height,
			Field = new int[size]
		};

		_isFirstIteration = true;
	}

	/// <summary>
	/// Any value that matches no case gives 1 second.
	/// </summary>
	private static double GetDecayTimeInSeconds(HeatMapDecayTime decayTime)
	{
		double decayTimeInSeconds = 1;
		switch (decayTime)
		{
			case HeatMapDecayTime.FiveMinutes:
			{
				decayTimeInSeconds = 5 * 60;
				break;
			}
			case HeatMapDecayTime.TenMinutes:
			{
				decayTimeInSeconds = 10 * 60;
				break;
			}
			case HeatMapDecayTime.ThirtyMinutes:
			{
				decayTimeInSeconds = 30 * 60;
				break;
			}
			case HeatMapDecayTime.OneHour:
			{
				decayTimeInSeconds = 60 * 60;
				break;
			}
		}
		return decayTimeInSeconds;
	}

	public void SetDecayTime(HeatMapDecayTime decayTime)
	{
		_decayTime = GetDecayTimeInSeconds(decayTime);
		// For example, FiveMinutes gives 300 s of decay and a new image every 3 s.
		_viewFrequency = TimeSpan.FromSeconds(_decayTime/100);
	}


	public void UpdateRenderer(ImageColorScheme imageColorScheme, Scale scaleType)
	{
		// The cast succeeds for the generator created in the constructor; any other generator type
		// is left unchanged.
		var proc = _imageProcessor as HeatMapImageGenerator;
		proc?.SetSettings(imageColorScheme, scaleType,
			OpacityLookup.GetOpacity(OpacityTypes.Medium), -1);
	}
	#endregion

	#region process core
	/// <summary>
	/// Relies on TryAccumulateSample having stored the gap first; before any accepted sample the
	/// gap is 0, the multiplier is 1 and the decaying field does not change.
	/// </summary>
	public void Accumulate(MotionMap motionMap)
	{
		if (!_isFirstIteration)
			InitializeFields(motionMap);

		CalculateMotionActivityForViewFlow(motionMap);
		CalculateMotionActivityForDb(motionMap);
	}


	private void CalculateMotionActivityForViewFlow(MotionMap motionMap)
	{
		if (motionMap.Height != _motionActivityFlow.Height
			|| motionMap.Width != _motionActivityFlow.Width)
			return;
		var mapLifetimeInSeconds = _decayTime;
		// The multiplier equals exp(-gap*3/lifetime); for example, a lifetime of 300 s and a gap
		// of 0.04 s give about 0.9996, so an active pixel moves 0.0004 of the way toward 1.
		var multiplier = 1.0 - ExpBasedFunction(_differenceBetweenFramesInSeconds, mapLifetimeInSeconds);
		for (var i = 0; i < _motionActivityFlow.Height; i++)
		{
			for (var j = 0; j < _motionActivityFlow.Width; j++)
			{
				// Any nonzero object id counts as motion, so the blend target is 0 or 1.
				var current = motionMap.motionObjectMap[i, j] == 0 ? 0 : 1;
				var newActivity = multiplier*_motionActivityFlow.Field[_motionActivityFlow.Width*i + j]
				                  + (1 - multiplier)*current;
				_motionActivityFlow.Field[_motionActivityFlow.Width*i + j] = newActivity;
			}
		}
	}

	private static double ExpBasedFunction(double timeSinceLastStepInSeconds,
		double mapLifetimeInSeconds)
	{
		// 3 is an empirical coefficient meaning that 95% of old info will
		// be removed after timeMapLifetimeInSeconds
		var betaCoefficient = mapLifetimeInSeconds/3;
		// Returns 0 for a zero gap and approaches 1 as the gap grows.
		return 1 - Math.Exp(-timeSinceLastStepInSeconds/betaCoefficient);
	}


	private void CalculateMotionActivityForDb(MotionMap motionMap)
	{
		// The reset runs before the add, so after an export the new counts begin with the current
		// frame.
		if (_needToResetDbDump)
			InitializeDbDumpZeroActivity();
		AddCurrentActivityToSum(motionMap);
	}

	private void InitializeDbDumpZeroActivity()
	{
		for (var i = 0; i < _motionActivityDbDump.Height; i++)
		{
			for (var j = 0; j < _motionActivityDbDump.Width; j++)
			{
				_motionActivityDbDump.Field[_motionActivityDbDump.Width*i + j] = 0;
			}
		}
		_needToResetDbDump = false;
		_motionActivityDbDump.Period = 0;
	}

	private void AddCurrentActivityToSum(MotionMap motionMap)
	{
		if (motionMap.Height != _motionActivityDbDump.Height
			|| motionMap.Width != _motionActivityDbDump.Width)
			return;
		for (var i = 0; i < _motionActivityDbDump.Height; i++)
		{
			for (var j = 0; j < _motionActivityDbDump.Width; j++)
			{
				if (motionMap.motionObjectMap[i, j] != 0)
					_motionActivityDbDump.Field[_motionActivityDbDump.Width*i + j] += 1;
			}
		}
		// Period advances only when the map size matched, so it equals the number of frames that
		// were counted.
		_motionActivityDbDump.Period++;
	}

	public MotionActivity<byte> ExportActivity(DateTime current)
	{
		var activity = GetByteMotionActivity();
		_lastMstmtSendTimestamp = current;
		// The counts are not cleared here; they are zeroed when the next map is accumulated.
		_needToResetDbDump = true;
		return activity;
	}

	private MotionActivity<byte> GetByteMotionActivity()
	{
		// Returns null before the first Accumulate has allocated the grid.
		if (_motionActivityDbDump == null)
			return null;

		var max = _motionActivityDbDump.Field.Max();
		var min = _motionActivityDbDump.Field.Min();

		var width = _motionActivityDbDump.Width;
		var height = _motionActivityDbDump.Height;

		var tempByteArray = new byte[width*height];
		// The largest count maps to 255, and Math.Max prevents division by zero when all counts
		// are 0; for example, a maximum of 50 gives a coef of 5.1, so a count of 20 becomes 102
		// after the byte cast truncates.
		var coef = 255.0/Math.Max(max, 1);

		for (var i = 0; i < height; i++)
		{
			for (var j = 0; j < width; j++)
			{
				tempByteArray[i*width + j] = (byte) (coef*_motionActivityDbDump.Field[i*width + j]);
			}
		}

		// Period is scaled by the same coef and stored as an int, so it can exceed 255; for
		// example, 100 frames with a maximum count of 50 give 510.
		var minByte = (int) (_motionActivityDbDump.Period*coef);

		return new MotionActivity<byte>
		{
			Field = tempByteArray,
			Height = height,
			Width = width,
			Period = minByte
		};
	}
	#endregion

	#region checkers
	private bool TimeIsThere(DateTime currentTime,
		DateTime lastTime, TimeSpan threshold)
	{
		// The comparison is strict, so a gap exactly equal to the threshold does not pass.
		return currentTime - lastTime > threshold;
	}

	/// <summary>
	/// Returns null when there is no grid yet or the renderer gives no image; the caller owns the
	/// returned stream.
	/// </summary>
	public MemoryStream RenderJpeg()
	{
		if (_motionActivityFlow == null)
			return null;

		using (var img = _imageProcessor.RenderMotionActivity(_motionActivityFlow, false))
		{
			if (img == null)
				return null;

			var ms = new MemoryStream();
			img.Save(ms, ImageFormat.Jpeg);
			return ms;
		}
	}

	public bool TryAccumulateSample(DateTime currentTime)
	{
		if (!TimeIsThere(currentTime, _lastFrameTime, _fps25Time))
			return false;
		_differenceBetweenFramesInSeconds = (currentTime - _lastFrameTime).TotalSeconds;
		_lastFrameTime = currentTime;
		return true;
	}

	/// <summary>
	/// Does not move the timestamp forward, so it keeps returning true until ExportActivity is
	/// called.
	/// </summary>
	public bool ReadyForDbDump(DateTime currentTime)
	{
		return TimeIsThere(currentTime, _lastMstmtSendTimestamp,
			_maxTimeDifferenceBetweenTwoMaps);
	}

	public bool TryUpdateBackground(MotionMap map,
		BackgroundImage background, DateTime currentTime)
	{
		if (!TimeIsThere(currentTime, _timeLastSendToL, _maxTimeDifferenceBetweenTwoMstmt))
			return false;
		if (background is null || background.Background is null)
			return false;
		// Passes only when at least 1% of the pixels moved; TryUpdateQuietFrame passes at 1% or
		// less, so a fraction of exactly 0.01 satisfies both.
		if (GetMovementPercentage(map) < TimeAccuracyInSeconds)
			return false;
		_timeLastSendToL = currentTime;
		return true;
	}

	public bool TryUpdateQuietFrame (MotionMap map, DateTime currentTime)
	{
		if (!TimeIsThere(currentTime, _timeLastSendToL, _maxTimeDifferenceBetweenTwoMstmt))
			return false;
		if (GetMovementPercentage(map) > TimeAccuracyInSeconds)
			return false;
		_timeLastSendToL = currentTime;
		return true;
	}

	public bool IsShowDue(DateTime currentTime)
	{
		if (!TimeIsThere(currentTime, _lastHeatMapSendTimestamp, _viewFrequency))
			return false;
		_lastHeatMapSendTimestamp = currentTime;
		return true;
	}

	private double GetMovementPercentage (MotionMap movementMap)
	{
		if (movementMap is null)
			return 0;
		var total = 0;
		for (var i = 0; i < movementMap.Height; i++)
		{
			for (var j = 0; j < movementMap.Width; j++)
			{
				if (movementMap.motionObjectMap[i, j] != 0)
					total++;
			}
		}
		// Returns the fraction of nonzero pixels, from 0 to 1; a null map counts as no movement.
		return (double) total/(movementMap.Height*movementMap.Width);
	}
	#endregion
}
