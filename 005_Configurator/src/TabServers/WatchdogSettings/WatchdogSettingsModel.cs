/*
 * Sends watchdog requests off the UI thread and casts their untyped results. Each method takes a
 * new request from the factory and runs its blocking Send in a task marked long-running, so the
 * default scheduler gives it a dedicated thread instead of a pool thread. Exceptions thrown by
 * Send surface at the caller's await, and so does an InvalidCastException when the result has a
 * different type.
 */
using System.Threading;
using System.Threading.Tasks;
using Gardalor.ClientServer.Watchdog;

namespace Configurator.TabServers.WatchdogSettings
{
	internal class WatchdogSettingsModel : IWatchdogSettingsModel
	{
		private readonly IWatchdogRequestsFactory _requestsFactory;

		public WatchdogSettingsModel(IWatchdogRequestsFactory requestsFactory)
		{
			_requestsFactory = requestsFactory;
		}

		public async Task<WatchdogInfo> SendInfoRequestAsync(string portName)
		{
			var request = _requestsFactory.CreateWatchdogInfoRequest(portName);
			var watchdogInfo = (WatchdogInfo)(await Task.Factory.StartNew(() => request.Send(), CancellationToken.None,
				TaskCreationOptions.LongRunning, TaskScheduler.Default));

			return watchdogInfo;
		}

		public async Task SendResetRequestAsync(string portName)
		{
			var request = _requestsFactory.CreateWatchdogResetRequest(portName);
			await Task.Factory.StartNew(() => request.Send(), CancellationToken.None,
				TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		public async Task<string> SendAutosearchRequestAsync()
		{
			var request = _requestsFactory.CreateWatchdogAutosearchRequest();
			var comPortName = (string)(await Task.Factory.StartNew(() => request.Send(), CancellationToken.None,
				TaskCreationOptions.LongRunning, TaskScheduler.Default));

			return comPortName;
		}
	}
}
