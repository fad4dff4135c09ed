/*
 * Handles ONVIF Subscribe calls. It validates the requested termination time and consumer address,
 * creates a fresh GUID-based subscription path, and schedules a SubscriptionManager through
 * OperationContextExtensions.RunAfterOperationCompleted. It then answers with an endpoint
 * reference whose host comes from the request's Via address. Both addresses share the same GUID,
 * and their port is chosen by the consumer URI's scheme from the two ports passed to the
 * constructor.
 */
using System;
using System.ServiceModel;
using Gardalor;
using Gardalor.ClientServer.Onvif.ServiceReferences.Event;
using Gardalor.Config;

internal class OnvifEventProducer : INotificationProducer
{
    private readonly OnvifEventDistributor _onvifEventsDistributor;
    private readonly IChannelsConfigReader _channelsConfigReader;
    private readonly string _plainOnvifPassword;
    private readonly int _onvifHttpPort;
    private readonly int _onvifHttpsPort;

    public OnvifEventProducer(OnvifEventDistributor onvifEventsDistributor,
						  IChannelsConfigReader channelsConfigReader,
						  string plainOnvifPassword, int onvifHttpPort, int onvifHttpsPort)
    {
        _onvifEventsDistributor = onvifEventsDistributor;
        _channelsConfigReader = channelsConfigReader;
        _plainOnvifPassword = plainOnvifPassword;
        _onvifHttpPort = onvifHttpPort;
        _onvifHttpsPort = onvifHttpsPort;
    }

    public static string AppendEventsPath(string baseAddress)
    {
        return string.Format("{0}{1}", baseAddress, "/onvif/events");
    }

    SubscribeResponse1 INotificationProducer.Subscribe(SubscribeRequest request)
    {
        var terminationDateTimeUtc = ExtractTerminationDateTimeUtc(request);
        var consumerUri = ExtractEventConsumerUri(request);

        string eventsSubscriberDeviceId = Guid.NewGuid().ToString();
        string externalDeviceAddress = BuildSubscriptionAddress(consumerUri.Scheme, "0.0.0.0", eventsSubscriberDeviceId);
        OperationContextExtensions.RunAfterOperationCompleted(OperationContext.Current,
            async () =>
			    await SubscriptionManager.InstantiateNewAsync(terminationDateTimeUtc,
                    consumerUri,
                    _plainOnvifPassword,
                    _onvifEventsDistributor,
                    _channelsConfigReader,
                    externalDeviceAddress));

        var host = OperationContext.Current.IncomingMessageProperties.Via.Host;
        string externalSubscriptionAddress = BuildSubscriptionAddress(consumerUri.Scheme, host, eventsSubscriberDeviceId);
        return ProduceSubscriptionResponse(externalSubscriptionAddress, terminationDateTimeUtc);
    }

    GetCurrentMessageResponse1 INotificationProducer.GetCurrentMessage(GetCurrentMessageRequest request)
    {
        throw new NotImplementedException("GetCurrentMessage");
    }

    private static DateTime ExtractTerminationDateTimeUtc(SubscribeRequest request)
    {
        // A missing Subscribe body or InitialTerminationTime gives null here and is rejected as an
        // infinite subscription, the same as an empty string.
        var terminationString = request.Subscribe?.InitialTerminationTime;
        if (string.IsNullOrEmpty(terminationString))
        {
            throw new ArgumentException("Subscription with infinite duration is not supported.");
        }
        return TerminationTimeParser.ParseTerminationTime(terminationString);
    }

    private static Uri ExtractEventConsumerUri(SubscribeRequest request)
    {
        // Any null link in the Subscribe, ConsumerReference and Address chain counts as empty. A
        // non-empty value that is not an absolute URI makes the Uri constructor throw
        // UriFormatException.
        string addressValue = request.Subscribe?.ConsumerReference?.Address?.Value;
        if (string.IsNullOrEmpty(addressValue))
        {
            throw new ArgumentException("Event consumer address can't be empty");
        }
        return new Uri(addressValue);
    }

    private static SubscribeResponse1 ProduceSubscriptionResponse(string externalSubscriptionAddress, DateTime terminationDateTimeUtc)
    {
        var subscriberAddress = new AttributedURIType
        {
            Value = externalSubscriptionAddress
        };
        var subscriptionAddress = new EndpointReferenceType
        {
            Address = subscriberAddress
        };
        // Both times are UTC, and each Specified flag is set so the serializer emits the matching
        // element.
        return new SubscribeResponse1(new SubscribeResponse
        {
            CurrentTime = DateTime.UtcNow,
            CurrentTimeSpecified = true,
            TerminationTime = terminationDateTimeUtc,
            TerminationTimeSpecified = true,
            SubscriptionReference = subscriptionAddress
        });
    }

    private string BuildSubscriptionAddress(string schema, string host, string eventsSubscriberDeviceId)
    {
        int port = schema == "https" ? _onvifHttpsPort : _onvifHttpPort;
        string path = string.Format("{0}/{1}", "/onvif/events", eventsSubscriberDeviceId);
        return string.Format("{0}://{1}:{2}{3}", schema, host, port, path);
    }
}
