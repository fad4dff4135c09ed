/*
 * Removes a client from a multicast stream. When the server's multicast provider is a
 * MulticastManager, it builds a key from the request's channel and stream type and passes it with
 * the client id. Otherwise the request silently does nothing.
 */
using Gardalor.Archiving;

namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo(NeedConfig = true, NeedLicense = false, NeedAuth = true, NeedSameVersion = false)]
	public class ExitMulticastRequestProcessor : RequestProcessor<ExitMulticastRequest>
	{
		public override string ToString()
		{
			return "ExitMulticastRequestProcessor";
		}

		protected override void ProcessRequestInternal(ExitMulticastRequest request)
		{
			if (ServerContext.GetMulticastProvider() == null)
			{
				return;
			}

			var server = ServerContext.GetMulticastProvider() as MulticastManager;
			if (server == null)
			{
				return;
			}

			ExitMulticastParams key = new ExitMulticastParams(request.ChannelId, request.StreamType);
			server.ExitMulticast(key, request.ClientId);
		}
	}
}
