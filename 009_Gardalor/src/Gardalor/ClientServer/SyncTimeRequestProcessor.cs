/*
 * Synchronizes this machine's clock over TCP with the host of the requesting client and records
 * the result in the event journal.
 */
using System;
using Gardalor.PlatformDependent.SystemClock;
using Gardalor.PlatformDependent.SystemClock.Exceptions;

// ReSharper disable once CheckNamespace
namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo( NeedAuth = true, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true )]
	class SyncTimeRequestProcessor : RequestProcessor<SyncTimeRequest>
	{
		public override string ToString()
		{
			return "SyncTimeRequestProcessor";
		}

		private readonly PlatformServicesProvider _platformServicesProvider;
		private readonly Config.IGeneralConfigParamsReader _generalConfigParams;
		private readonly Config.IAuthorizator _authorizator;

		public SyncTimeRequestProcessor( PlatformServicesProvider platformServicesProvider, Config.IGeneralConfigParamsReader generalConfigParams, Config.IAuthorizator authorizator )
		{
			_platformServicesProvider = platformServicesProvider;
			_generalConfigParams = generalConfigParams;
			_authorizator = authorizator;
		}

		/// <summary>
		/// Overwritten by each request with the client host name, and used for both the sync and
		/// the journal text.
		/// </summary>
		string _computerName;

		protected override Exception _ValidateRequestSafe( SyncTimeRequest request )
		{
			// While no configuration exists, any request is accepted. After that only a superuser
			// is.
			if ( !_generalConfigParams.ConfigExists )
				return null;

			if ( _authorizator.AuthenticateSuperUser( request.AuthInfo ) )
				return null;

			CheckAntiFloodWhenIncorrectLoginOrPassword();
			return new ServerAccessDeniedException( GetType().Name );
		}

		protected override void ProcessRequestInternal( SyncTimeRequest request )
		{
			_computerName = this.ClientData.ClientHostName;

			var systemClock = _platformServicesProvider.CreateSystemClock();
			try
			{
				// The requesting client's host is the time source.
				systemClock.SynchronizeTimeTcp( _computerName );

				ProcessorEventJournal.LogRequest( this, "Успешная синхронизация времени с сервером " + _computerName );
			}
			catch ( SynchronizeSystemTimeException ex )
			{
                Logger.LogError(ex.ToString());
				ProcessorEventJournal.LogRequest( this, "Неуспешная попытка синхронизации времени с сервером " + _computerName );
			}
		}
	}
}
