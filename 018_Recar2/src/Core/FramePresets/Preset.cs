using System;

using Dalledor;
using Dalledor.Video;

namespace Recar2.Core.FramePresets
{
	/// <summary>
	/// Предустановка настроек видеокамеры.
	/// </summary>
	public sealed class Preset
	{
		internal static readonly string MaxPresetCountErrorMessage = string.Format("Collection must contain at least {0} elements.", MinPresetCount);
		internal static readonly string MinPresetCountErrorMessage = string.Format("Collection must contain maximum {0} elements.", MaxPresetCount);

		/// <summary>
		/// Минимальное количество предустановок.
		/// </summary>
		public const int MinPresetCount = 1;

		/// <summary>
		/// Максимальное количество предустановок.
		/// </summary>
		public const int MaxPresetCount = 10;

		/// <summary>
		/// The counter is -1 while the preset is idle. NextFrame raises it to 0 on the first active
		/// frame.
		/// </summary>
		private int _counter;

		/// <summary>
		/// Получает количество кадров, при обработке которых будет действовать предустановка.
		/// </summary>
		/// <remarks>Ноль означает, что срабатывание будет происходить по детектору, одно означает, что срабатывание произойдет только один раз, более одного - будет срабатывать циклически.</remarks>
		public int DuringFrames { get; }

		/// <summary>
		/// Получает значение, указывающее, срабатывает ли предустановка по достижении некоторого количества кадров (цикличность), или срабатывает один раз по детектированному событию.
		/// </summary>
		public bool UseMotionDetection { get; }

		/// <summary>
		/// Получает количество кадров после срабатывания детектора, спустя которое данная предустановка будет переведена в состояние простоя.
		/// </summary>
		public int MotionDetectionDelayFrames { get; }

		/// <summary>
		/// Получает время экспозиции в миллисекундах.
		/// </summary>
		public double ExposureTime { get; }

		/// <summary>
		/// Получает коэффициент усиления сигнала.
		/// </summary>
		public double Gain { get; }

		/// <summary>
		/// Получает значение, указывающее, что в данный момент предустановка является детектором.
		/// </summary>
		public bool IsMotionDetection => DuringFrames == 0 || UseMotionDetection && _counter >= MotionDetectionDelayFrames;

		/// <summary>
		/// Создает новый объект класса <see cref="Preset"/>.
		/// </summary>
		/// <param name="duringFrames">Количество кадров, при обработке которых будет действовать предустановка.</param>
		/// <param name="useMotionDetection">Значение, указывающее, срабатывает ли предустановка по достижении некоторого количества кадров (цикличность), или срабатывает один раз по детектированному событию.</param>
		/// <param name="motionDetectionDelayFrames">Количество кадров после срабатывания детектора, спустя которое данная предустановка будет переведена в состояние простоя.</param>
		/// <param name="exposureTime">Время экспозиции в миллисекундах.</param>
		/// <param name="gain">Коэффициент усиления сигнала.</param>
		public Preset(int duringFrames, bool useMotionDetection, int motionDetectionDelayFrames, double exposureTime, double gain)
		{
			DuringFrames = duringFrames;
			UseMotionDetection = useMotionDetection;
			MotionDetectionDelayFrames = motionDetectionDelayFrames;
			ExposureTime = exposureTime;
			Gain = gain;
			MotionDetectionDelayFrames = motionDetectionDelayFrames;
			// Starting at -1 lets the first NextFrame call land on frame 0.
			_counter = -1;
		}

		/// <summary>
		/// Создает копию данного объекта класса предустановок <see cref="Preset"/>.
		/// </summary>
		/// <returns>Клон текущего объекта класса предустановок <see cref="Preset"/>.</returns>
		public Preset Clone()
		{
			// The counter is copied so that the clone continues from the same point in its cycle
			// instead of starting over.
			return new Preset(DuringFrames, UseMotionDetection, MotionDetectionDelayFrames, ExposureTime, Gain) { _counter = _counter };
		}

		/// <summary>
		/// Определяет, действует ли данная предустановка в текущий момент.
		/// </summary>
		/// <returns>Значение, указывающее, действует ли предустановка в текущий момент.</returns>
		/// <remarks>Если предустановка по окончании своего срабатывания сбрасывает состояние счетчика срабатываний, то данный метод следует вызывать перед самим срабатыванием детектора.</remarks>
		public bool NextFrame()
		{
			// For example, with DuringFrames 3, successive calls return true, true, true (counter
			// 0, 1, 2), then false with the counter reset to -1, and the cycle repeats. With
			// DuringFrames 0, every call returns false.
			_counter++;

			if (_counter < DuringFrames)
				return true;

			// The reset to -1 makes the next call start a new cycle at frame 0.
			_counter = -1;
			return false;
		}

		/// <summary>
		/// Возвращает строку, представляющую данный объект.
		/// </summary>
		/// <returns>Строковое представление данного объекта.</returns>
		public override string ToString()
		{
			// The second number shown is the live counter, which is -1 when idle.
			return string.Format(
				"During: {0}/{1} frames, motion: {2}/{3}, gain: {4:0.0}, exposure: {5} ms",
				DuringFrames, _counter, UseMotionDetection, MotionDetectionDelayFrames, Gain, ExposureTime);
		}

		#region Значения по умолчанию

		/// <summary>
		/// Хранит значения по умолчанию для конструктора <see cref="Preset"/>.
		/// </summary>
		public class Defaults
		{
			/// <summary>
			/// Значение по умолчанию для параметра duringFrames конструктора <see cref="Preset"/>.
			/// </summary>
			public const int DuringFrames = 5;

			/// <summary>
			/// Значение по умолчанию для параметра useMotionDetection конструктора <see cref="Preset"/>.
			/// </summary>
			public const bool UseMotionDetection = false;

			/// <summary>
			/// Значение по умолчанию для параметра motionDetectionDelayFrames конструктора <see cref="Preset"/>.
			/// </summary>
			public const int MotionDetectionDelayFrames = 0;

			/// <summary>
			/// Значение по умолчанию для параметра exposureTime конструктора <see cref="Preset"/>.
			/// </summary>
			public const double ExposureTime = 2000.0;

			/// <summary>
			/// Значение по умолчанию для параметра gain конструктора <see cref="Preset"/>.
			/// </summary>
			public const double Gain = 0.0;
		}

		#endregion
	}

	/// <summary>
	/// Хранит данные события об обновлении матрицы времен экспозиции (gain) и усиления (exposure) видеокамеры.
	/// </summary>
	public class PresetMatrixUpdatedEventArgs : MatrixUpdatedEventArgs
	{
		/// <summary>
		/// Получает предустановку, сработка которой привела к обновлению матрицы.
		/// </summary>
		public Preset Preset { get; }

		/// <summary>
		/// Создает новый объект класса <see cref="PresetMatrixUpdatedEventArgs"/>.
		/// </summary>
		/// <param name="timeStamp">Время создания события.</param>
		/// <param name="preset">Предустановка, сработка которой привела к обновлению матрицы.</param>
		public PresetMatrixUpdatedEventArgs(DateTime timeStamp, Preset preset)
			: base(timeStamp)
		{
			Preset = preset;
		}
	}
}
