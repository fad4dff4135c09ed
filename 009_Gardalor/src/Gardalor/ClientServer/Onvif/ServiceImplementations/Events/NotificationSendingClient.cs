/*
 * Sends ONVIF Notify messages to a single event consumer over WCF. The constructor builds the
 * binding from the consumer URI's scheme and the shared message version constant, and NotifyAsync
 * passes each request to the client's channel.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

using Gardalor.ClientServer.Onvif.ServiceReferences.Event;

namespace Gardalor.ClientServer.Onvif.ServiceImplementations.Events
{
	internal class NotificationSendingClient : ClientBase<INotificationConsumer>, INotificationConsumer
	{
		public NotificationSendingClient(Uri eventConsumerUri)
			: base(CreateClientBinding(eventConsumerUri.Scheme), new EndpointAddress(eventConsumerUri))
		{ }

		public Task NotifyAsync(Notify1 request)
		{
			return Channel.NotifyAsync(request);
		}

		private static System.ServiceModel.Channels.Binding CreateClientBinding(string scheme)
		{
			return OnvifServiceHostFactory.CreateBinding(scheme, OnvifConstants.Soap12WsAddressing10Version);
		}
	}
}
