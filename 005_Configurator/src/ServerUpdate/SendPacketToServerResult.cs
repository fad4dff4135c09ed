/*
 * Records how sending a packet to one server ended.
 */
namespace Configurator.ServerUpdate
{
	using System;

	internal class SendPacketToServerResult
	{
		/// <summary>
		/// Depends only on Exception, so a cancelled send with no exception still reports success.
		/// </summary>
		public bool IsSuccess => Exception == null;
		public Exception Exception { get; }
		public Guid TargetServerId { get; }
		public bool Cancelled { get; }

		public SendPacketToServerResult(Guid targetServerId, bool cancelled, Exception exception = null)
		{
			this.TargetServerId = targetServerId;
			this.Cancelled = cancelled;
			this.Exception = exception;
		}
	}
}
