/*
 * Builds watchdog requests for the server that the credentials point to, and every request carries
 * the same auth info. The endpoint is read from the credentials on each call, so each request
 * targets the address that is current at that moment. Reset and info requests target one named
 * port, and autosearch targets none.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Watchdog;

namespace Configurator.TabServers.WatchdogSettings
{
	internal class WatchdogRequestsFactory : IWatchdogRequestsFactory
	{
		private readonly ISessionCredentials _credentials;
		private readonly AuthInfo _authInfo;

		public WatchdogRequestsFactory(ISessionCredentials credentials, AuthInfo authInfo)
		{
			_credentials = credentials;
			_authInfo = authInfo;
		}

		public SingleObjectRequest CreateWatchdogInfoRequest(string portName)
		{
			return new WatchdogRequest(_credentials.GetServerEndpoint(), _authInfo, portName, WatchdogRequestAction.GetInfo);
		}

		public SingleObjectRequest CreateWatchdogResetRequest(string portName)
		{
			return new WatchdogRequest(_credentials.GetServerEndpoint(), _authInfo, portName, WatchdogRequestAction.Reset);
		}

		public SingleObjectRequest CreateWatchdogAutosearchRequest()
		{
			return new WatchdogRequest(_credentials.GetServerEndpoint(), _authInfo, WatchdogRequestAction.Autosearch);
		}
	}
}
