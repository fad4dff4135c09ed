/*
 * Declares a disposable detector contract that checks a source frame size and turns a
 * DetectionInput into a DetectionResult2, plus combinable debug flags.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Int32Rect;

/// <summary>
/// Объект анализа кадра детектором
/// </summary>
public interface IMotionDetector : IDisposable
{
	bool IsSizeSupported( Size sourceFrameSize );

	/// <summary>
	/// Выполняет анализ маски изменений
	/// </summary>
	DetectionResult2 Analyze( DetectionInput environment );
}

namespace SmokeFireDetector.Server.FireDetectorLogics
{
	/// <summary>
	/// Values are distinct powers of two, so several flags combine with bitwise OR.
	/// </summary>
	[Flags]
	public enum FireDebugFlag
	{
		None = 0,
		Colors = 1,
		Temporal = 2,
		Spatial = 4,
		Fire = 8,
		Rect = 16,
	}
}
