using System;
using System.Drawing;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Int32Rect;

/// <summary>
/// Данные по временному уровню 3х уровневого вайвлета Хаара
/// </summary>
public class DetectionInput
{
	/// <summary>
	/// Текущая карта движения
	/// </summary>
	public readonly MotionMap MotionMap;

	/// <summary>
	/// Координаты "прямоугольника" карты движения. Текущего уровня вайвлета.
	/// </summary>
	public ImageBuffer Region;

	/// <summary>
	/// Изображение кадра
	/// </summary>
	public readonly ImageData Image;

	/// <summary>
	/// The three values are stored as given, with no null checks.
	/// </summary>
	public DetectionInput( MotionMap mMap, ImageBuffer rect, ImageData im )
	{
		MotionMap = mMap;
		Region = rect;
		Image = im;
	}
}

/// <summary>
/// Pairs a raw detector event with an alarm flag. Both are fixed at construction and cannot change
/// afterwards.
/// </summary>
public class DetectionResult2
{
	/// <summary>
	/// Сырое событие детектора
	/// </summary>
	public readonly RawEvent DetectorEvent;

	/// <summary>
	/// Является ли событие тревожным
	/// </summary>
	public readonly bool IsAlarmEvent;

	/// <summary>
	/// Инициализирует новый объект
	/// </summary>
	/// <param name="detectorEvent">Сырое событие детектора пожара</param>
	/// <param name="isAlarmEvent">Является ли событие тревожным (для тревожного события - true, для иного - false)</param>
	public DetectionResult2( RawEvent detectorEvent, bool isAlarmEvent )
	{
		DetectorEvent = detectorEvent;
		IsAlarmEvent = isAlarmEvent;
	}
}

/// <summary>
/// Этот атрибут помечает классы, методы и поля, которые используются штатными средствами ПО,
/// но не используются в пользовательском коде. Этот атрибут предотвращает обфускацию элемента,
/// который выглядит неиспользованным в плагине.
/// </summary>
internal class McObfuscationAttribute : Attribute
{
	/// <summary>
	/// The reason string is accepted but never stored; the attribute acts only as a marker.
	/// </summary>
	public McObfuscationAttribute( string reason ) {}
}
