using System;
using System.Windows;

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Сырая команда PTZ
	/// </summary>
	public class RawPtzCommand : RawCameraCommand
	{
		/// <summary>The priority of the user who sent the command; the camera obeys a higher level before a lower one.</summary>
		public Gardalor.Config.PtzPriorityLevel PtzPriorityLevel { get; set; }

		/// <summary>Who sent the command (the user's id), so that commands of the same sender share its priority.</summary>
		public Guid PtzPriorityToken { get; set; }
	}
	
	/// <summary>
	/// Сырая команда GoToPreset
	/// </summary>
	public class RawGoToPresetPtzCommand : RawPtzCommand
	{
		public int PresetIndex { get; private set; }

		/// <summary>
		/// The preset index is stored unchecked; its valid range depends on the device.
		/// </summary>
		public RawGoToPresetPtzCommand(int presetIndex)
		{
			PresetIndex = presetIndex;
		}
	}

	/// <summary>
	/// Сырая команда GoHome
	/// </summary>
	public class RawGoHomePtzCommand : RawPtzCommand
	{

	}

	/// <summary>
	/// Сырая команда Stop
	/// </summary>
	public class RawStopPtzCommand : RawPtzCommand
	{

	}

	/// <summary>
	/// Сырая команда Move
	/// </summary>
	public class RawMovePtzCommand : RawPtzCommand
	{
		public int PanStep { get; private set; }
		public int TiltStep { get; private set; }
		public StreamTypes StreamType { get; private set; }

		/// <summary>
		/// The stream type is carried so the receiver can tell which stream the pan and tilt steps
		/// were measured against.
		/// </summary>
		public RawMovePtzCommand(StreamTypes streamType, int panStep, int tiltStep)
		{
			PanStep = panStep;
			TiltStep = tiltStep;
			StreamType = streamType;
		}
	}

	/// <summary>
	/// Сырая команда Zoom
	/// </summary>
	public class RawZoomPtzCommand : RawPtzCommand
	{
		public int ZoomStep { get; private set; }

		public RawZoomPtzCommand(int zoomStep)
		{
			ZoomStep = zoomStep;
		}
	}

	/// <summary>
	/// Сырая команда StartMove
	/// </summary>
	public class RawStartMovePtzCommand : RawPtzCommand
	{
		public int PanSpeed { get; private set; }
		public int TiltSpeed { get; private set; }
		public StreamTypes StreamType { get; private set; }

		public RawStartMovePtzCommand(StreamTypes streamType, int panSpeed, int tiltSpeed)
		{
			PanSpeed = panSpeed;
			TiltSpeed = tiltSpeed;
			StreamType = streamType;
		}
	}

	/// <summary>
	/// Сырая команда StartZoom
	/// </summary>
	public class RawStartZoomPtzCommand : RawPtzCommand
	{
		public int ZoomSpeed { get; private set; }

		public RawStartZoomPtzCommand(int zoomSpeed)
		{
			ZoomSpeed = zoomSpeed;
		}
	}

	/// <summary>
	/// Сырая команда MoveTo
	/// </summary>
	public class RawMoveToPtzCommand : RawPtzCommand
	{
		public Point Point { get; private set; }
		public Size FrameSize { get; private set; }
		public StreamTypes StreamType { get; private set; }

		/// <summary>
		/// Point is taken in the coordinates of FrameSize, so a receiver can scale it, for example
		/// 320,240 in a 640x480 frame is the centre.
		/// </summary>
		public RawMoveToPtzCommand(StreamTypes streamType, Point point, Size frameSize)
		{
			Point = point;
			FrameSize = frameSize;
			StreamType = streamType;
		}
	}

	/// <summary>
	/// Сырая команда ShowRect
	/// </summary>
	public class RawShowRectPtzCommand : RawPtzCommand
	{
		public Rect Rect { get { return _rect; } }
		public Size FrameSize { get { return _frameSize; } }
		public StreamTypes StreamType { get; private set; }

		/// <summary>
		/// Rect and FrameSize share one coordinate space; the rectangle is read relative to the
		/// frame it was drawn on.
		/// </summary>
		public RawShowRectPtzCommand(StreamTypes streamType, Rect rect, Size frameSize)
		{
			_rect = rect;
			_frameSize = frameSize;
			StreamType = streamType;
		}

		private readonly Rect _rect;
		private readonly Size _frameSize;
	}

	/// <summary>
	/// Сырая команда настройки автофокуса.
	/// </summary>
	public class RawSetAutoFoucsPtzCommand : RawPtzCommand
	{

	}

	/// <summary>
	/// Сырая команда Focus
	/// </summary>
	public class RawChangeFocusPtzCommand : RawPtzCommand
	{
		public int FocusStep { get; private set; }

		public RawChangeFocusPtzCommand(int focusStep)
		{
			FocusStep = focusStep;
		}
	}

	/// <summary>
	/// Сырая команда StartFocus
	/// </summary>
	public class RawStartChangeFocusPtzCommand : RawPtzCommand
	{
		/// <summary>
		/// Unlike the other commands, Speed has a public setter, so the value can change after
		/// construction.
		/// </summary>
		public int Speed { get; set; }
		public RawStartChangeFocusPtzCommand(int speed)
		{
			Speed = speed;
		}
	}
}
