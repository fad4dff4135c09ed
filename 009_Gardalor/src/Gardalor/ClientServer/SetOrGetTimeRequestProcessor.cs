/*
 * Answers a request with the server's current time and, for a Set action, first changes the system
 * clock to the requested UTC time. Get requests skip authorization, while Set needs configure or
 * superuser rights. The single status object goes into a queue that the base class reads through
 * queueReader, and _workDone marks the response as ready.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Gardalor.PlatformDependent.SystemClock;
using Gardalor.PlatformDependent.SystemClock.Exceptions;

// ReSharper disable once CheckNamespace
namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo( NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true )]
	class SetOrGetTimeRequestProcessor : StreamedRequestProcessor<SetOrGetTimeRequest, SetOrGetTimeRequest.McTimeStatus>
	{
		public override string ToString()
		{
			return "SetOrGetTimeRequestProcessor";
		}

		private readonly PlatformServicesProvider _platformServicesProvider;
		private readonly Config.IAuthorizator _authorizator;

		private DataQueue<SetOrGetTimeRequest.McTimeStatus> _queue;
		private bool _workDone;

		public SetOrGetTimeRequestProcessor( PlatformServicesProvider platformServicesProvider, Config.IAuthorizator authorizator )
		{
			// Capacity 1, because each request produces exactly one status.
			_queue = new DataQueue<SetOrGetTimeRequest.McTimeStatus>( capacity: 1, isCapacityFixed: false, useBirthMarksChecker: false );
			_platformServicesProvider = platformServicesProvider;
			_authorizator = authorizator;

			queueReader = _queue;
		}

		protected override void _Initialize( SetOrGetTimeRequest request )
		{

		}

		protected override void _PrepareDataForSending( SetOrGetTimeRequest request )
		{
			if ( request.Action == SetOrGetTimeRequest.SetOrGetTimeAction.Set )
			{
				var systemClock = _platformServicesProvider.CreateSystemClock();
				// SetTimeInUtcTicks is read as UTC ticks. A failure to set the clock throws out of
				// this method before any status is queued.
				systemClock.SetTimeUtcCross( new DateTime( request.SetTimeInUtcTicks, DateTimeKind.Utc ) );

				_workDone = true;
			}

			// The time is read after any clock change, so a Set request reports the new time.
			var now = DateTime.Now;
			var time = new SetOrGetTimeRequest.McTimeStatus();
			// If computing a field throws, the partly filled status is still queued and sent.
			try
			{
				time.UtcTicks = now.ToUniversalTime().Ticks;
				time.IsDaylightSavingTime = now.IsDaylightSavingTime();
				// Offset of the local time zone at that moment, which includes daylight saving
				// when it applies.
				time.UtcOffset = TimeZone.CurrentTimeZone.GetUtcOffset( now );
			}
			catch (Exception ex)
			{
				Logger.LogException( ex, "sisdifsi" );
			}
			_queue.Enqueue( time );
			_workDone = true;
		}

		protected override bool _WorkDone
		{
			get { return _workDone; }
		}

		protected override void _Release()
		{
			_queue = null;
		}

		protected override Exception _ValidateRequestSafe( SetOrGetTimeRequest request )
		{
			RequestTrace.Write( "SetOrGetTime" );
			// A Get action is accepted without checking credentials.
			if ( request.Action == SetOrGetTimeRequest.SetOrGetTimeAction.Get )
				return null;

			if ( _authorizator.CanConfigure( request.AuthInfo ) || _authorizator.AuthenticateSuperUser( request.AuthInfo ) )
				return null;

			CheckAntiFloodWhenIncorrectLoginOrPassword();
			return new ServerAccessDeniedException( GetType().Name );
		}
	}
}
