/*
 * Forwards events from an OnvifEventDistributor to one consumer. The constructor subscribes to
 * EventReceived and creates the client. Each event is turned into a Notify message by
 * OnvifNotificationBuilder and sent without blocking. Dispose runs only once: it unsubscribes,
 * calls RemoveSubscriber and closes the client.
 */
using System;
using System.Net;

using Gardalor.ClientServer.Onvif.ServiceImplementations.Events;
using Gardalor.ClientServer.Onvif.ServiceReferences.Event;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class OnvifEventForwarder : IDisposable
{
	private readonly OnvifEventDistributor _eventDistributor;
	private readonly NotificationSendingClient _client;
	private readonly OnvifNotificationBuilder _notificationBuilder;
	private volatile bool _disposed;

	public OnvifEventForwarder(IChannelsConfigReader channelsConfigReader, Uri eventConsumerUri, OnvifEventDistributor onvifEventsDistributor)
	{
		_eventDistributor = onvifEventsDistributor;
		_eventDistributor.EventReceived += OnEventReceived;
		_notificationBuilder = new OnvifNotificationBuilder(channelsConfigReader);
		_client = new NotificationSendingClient(eventConsumerUri);
		// Turns off the 100-Continue handshake for requests to this endpoint, so each POST sends
		// its body without first waiting for an interim reply.
		ServicePointManager.FindServicePoint(eventConsumerUri).Expect100Continue = false;
	}

	public void Dispose()
	{
		if (_disposed)
		{
			return;
		}

		_disposed = true;
		_eventDistributor.EventReceived -= OnEventReceived;
		_eventDistributor.RemoveSubscriber();

		try
		{
			// Close throws if the channel is faulted, and Abort then tears it down without the
			// graceful shutdown.
			_client.Close();
		}
		catch
		{
			_client.Abort();
		}
	}

	public void RenewSubscription()
	{
		_eventDistributor.AddSubscriber();
	}

	/// <summary>
	/// Because this handler is async void, an exception left uncaught would escape to the thread
	/// pool, so every build or send failure is logged here instead.
	/// </summary>
	private async void OnEventReceived(object sender, OnvifCompatibleEventArgs eventArgs)
	{
		try
		{
			var request = new Notify1(_notificationBuilder.CreateNotificationMessage(eventArgs.OnvifCompatibleEventHolder, eventArgs.Topics));
			await _client.NotifyAsync(request);
		}
		catch (Exception ex)
		{
			string message = string.Format("Can't send ONVIF event notification to {0}", _client.Endpoint.Address);
			OnvifLog.LogInfoException(ex, message);
		}
	}
}
