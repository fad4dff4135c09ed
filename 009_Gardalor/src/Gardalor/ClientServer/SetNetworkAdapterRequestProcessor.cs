/*
 * Applies network adapter settings from an authorized request on a separate named thread and then
 * restarts the application. Validation requires an edition that supports network interfaces and
 * configure or superuser rights. The request handler returns as soon as the thread starts, so the
 * client is not told whether the settings were applied.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

// ReSharper disable once CheckNamespace
namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
	public class SetNetworkAdapterRequestProcessor : RequestProcessor<SetNetworkAdapterRequest>
	{
		private readonly PlatformServicesProvider _platformServicesProvider;
		private readonly AppTerminator _appTerminator;
		private readonly Config.IAuthorizator _authorizator;

		public SetNetworkAdapterRequestProcessor( PlatformServicesProvider platformServicesProvider, AppTerminator appTerminator,  Config.IAuthorizator authorizator )
		{
			_platformServicesProvider = platformServicesProvider;
			_appTerminator = appTerminator;
			_authorizator = authorizator;
		}

		public override string ToString()
		{
			return "SetNetworkAdapterRequestProcessor";
		}

		protected override Exception _ValidateRequestSafe( SetNetworkAdapterRequest request )
		{
			if ( !Config.LtvGorizontEditionCapabilities.IsSupportNetworkInterfaces( Config.LtvGorizontEditionCapabilities.GetCurrentServerEdition() ))
			{
				return new Exception( "Изменение настроек сетевого адаптера не поддерживается." );
			}

			if ( _authorizator.CanConfigure( request.AuthInfo ) || _authorizator.AuthenticateSuperUser( request.AuthInfo ) )
				return null;

			CheckAntiFloodWhenIncorrectLoginOrPassword();
			return new ServerAccessDeniedException( GetType().Name );
		}

		protected override void ProcessRequestInternal( SetNetworkAdapterRequest request )
		{
			// The adapter info is passed as the thread start parameter and cast back inside the
			// worker, where the lambda reads it through the captured variable o.
			object o = request.AdapterInfo;

			var t = new ParameterizedThreadStart(_ =>
			{
				try
				{
					// One second passes before the settings are touched, and another second before
					// the restart.
					Thread.Sleep( 1000 );

					var adapterInfo = (NetworkAdapterInfo) o;
					var sc = _platformServicesProvider.OpenSystemConfigurationService();
					try
					{
						sc.SetNetworkAdapter
						(
							adapterInfo.ServiceName,
							adapterInfo.MacAddress,
							adapterInfo.IsDhcpEnabled ?? false,
							adapterInfo.ConfIpAddresses,
							adapterInfo.ConfIpSubnets,
							adapterInfo.ConfDefaultIpGateways,
							adapterInfo.ConfDnsServers
						);
					}
					finally
					{
						// Being in finally, the restart is requested even when SetNetworkAdapter
						// throws. That exception is then logged by the outer catch.
						Thread.Sleep( 1000 );
						// needs restart to renew values
						// we cannot know in which version it will be launched 
						// therefore we load software if machine will be restarted
						_appTerminator.Terminate( PlatformDependent.TerminationOptions.Restart );
					}
				}
				catch ( Exception ex )
				{
					Logger.LogException( ex );
				}
			} );

			var thread = Util.ThreadUtils.CreateThread( t, "Set Adapter Thread" );
			// The thread gets its name from ThreadUtils, and o is its start argument.
			thread.Start( o );
		}
	}
}
