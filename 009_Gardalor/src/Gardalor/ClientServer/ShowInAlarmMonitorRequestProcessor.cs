/*
 * Turns the request's channel id and message into a configuration-category system event from the
 * alarm monitor initiator and distributes it through the server context.
 */
using Gardalor.RealTimeFrameProviding;
// ReSharper disable once CheckNamespace
namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo( NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false )]
	public class ShowInAlarmMonitorRequestProcessor : RequestProcessor<ShowInAlarmMonitorRequest>
	{
		public override string ToString()
		{
			return "ShowInAlarmMonitorRequestProcessor";
		}

		protected override void ProcessRequestInternal( ShowInAlarmMonitorRequest request )
		{
			var systemEvent = CoreEvent.CreateSystemEvent
			(
				new ShowInAlarmMonitorEvent( request.ChId, request.Msg ),
				EventInitiatorFactory.GetInitiator( SystemInitiatorTypes.AlarmMonitor ),
				EventCategories.Configuration
			);
			ServerContext.DistributeCoreEvent( systemEvent );
		}
	}
}
