using System;

namespace Recar2.Core
{
	/// <summary>
	/// Аргументы события о появлении сигнала
	/// </summary>
	public class SignalReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Время получения кадра выполнившее условие 'появление сигнала'
		/// </summary>
		public DateTime ReceivedFrameTimestamp { get; }

		public SignalReceivedEventArgs(DateTime receivedFrameTimestamp)
		{
			// The time of the frame that met the signal-received condition.
			ReceivedFrameTimestamp = receivedFrameTimestamp;
		}
	}
}
