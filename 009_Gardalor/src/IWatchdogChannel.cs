/*
 * Contract for one watchdog endpoint known by its address, with task-based start, stop, command
 * sending, info queries and a liveness check.
 */
using System.Threading.Tasks;


public interface IWatchdogChannel
{
	string Address
	{ get; }

	/// <summary>
	/// The command is one byte; as on every member here, the token is optional and defaults to a
	/// token that is never cancelled.
	/// </summary>
	Task SendCommand(byte command, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));


	Task Start(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));


	Task Stop(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));


	Task<Gardalor.ClientServer.Watchdog.WatchdogInfo> GetWatchdogInfo(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

	/// <summary>
	/// Liveness comes back as a Task&lt;bool&gt; instead of an exception.
	/// </summary>
	Task<bool> IsAlive(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
}
