using System;

namespace Recar2.Core
{
	/// <summary>
	/// Аргументы события связанного с потерянным сигналом
	/// </summary>
	public class SignalLostEventArgs : EventArgs
	{
		/// <summary>
		/// Время получения кадра выполнившее условие 'потеря сигнала'
		/// </summary>
		public DateTime LastFrameTimestamp { get; }

		public SignalLostEventArgs(DateTime lastFrameTimestamp)
		{
			// The time of the last frame received before the signal was lost.
			LastFrameTimestamp = lastFrameTimestamp;
		}
	}
}
