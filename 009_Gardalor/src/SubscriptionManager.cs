/*
 * Hosts one WS-Notification subscription manager endpoint for each subscription, with a lifecycle
 * that only moves forward from created to opened to closed. The state changes use Interlocked, so
 * only one open and one effective close can happen. InstantiateNewAsync builds a forwarder and the
 * manager, then opens a service host at the internal address. A scheduled runner calls CloseAsync
 * at the termination time. Renew moves that time forward, and Unsubscribe defers CloseAsync until
 * the current operation has completed.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.ClientServer.Onvif.ServiceReferences.Event;
using Gardalor.Config;

internal class SubscriptionManager : ISubscriptionManager
{
    /// <summary>
    /// State values stored in the state field. Transitions happen only through CompareExchange.
    /// </summary>
    private const int StateCreated = 0;           private const int StateOpened = 1;     private const int StateClosed = 2;

    /// <summary>
    /// The runner is armed with the raw ticks of terminationTimeUtc and with CloseAsync as its
    /// callback, so expiry closes the subscription. The DateTime Kind is not converted.
    /// </summary>
    private readonly OnvifEventForwarder eventForwarder;         private readonly ScheduledTaskRunner terminationRunner;           private int state;           private ServiceHost serviceHost;         private SubscriptionManager(DateTime terminationTimeUtc, OnvifEventForwarder forwarder)
    {
        eventForwarder = forwarder;
        var ticks = terminationTimeUtc.Ticks;
        terminationRunner = new ScheduledTaskRunner(ticks, CloseAsync);
    }

    public static async Task InstantiateNewAsync(
        DateTime terminationTimeUtc,
        Uri eventConsumerUri,
        string plainOnvifPassword,
        OnvifEventDistributor onvifEventsDistributor,
        IChannelsConfigReader channelsConfigReader,
        string internalSubscriptionAddress)
    {
        var forwarder = new OnvifEventForwarder(channelsConfigReader, eventConsumerUri, onvifEventsDistributor);
        var subscriptionManager = new SubscriptionManager(terminationTimeUtc, forwarder);
        await subscriptionManager.OpenAsync(internalSubscriptionAddress, plainOnvifPassword);
    }

    RenewResponse1 ISubscriptionManager.Renew(RenewRequest request)
    {
        // A missing Renew element or an empty TerminationTime is rejected, because a subscription
        // without an end time is not allowed.
        if (string.IsNullOrEmpty(request.Renew?.TerminationTime))
        {
            throw new ArgumentException("Cannot renew subscription with infinite duration.");
        }

        var terminationTime = TerminationTimeParser.ParseTerminationTime(request.Renew.TerminationTime);
        // The response's TerminationTime is rebuilt from ticks, so its DateTimeKind is
        // Unspecified.
        terminationRunner.Reschedule(terminationTime.Ticks);
        var response = new RenewResponse
        {
            CurrentTimeSpecified = true,
            CurrentTime = DateTime.UtcNow,
            TerminationTime = new DateTime(terminationTime.Ticks)
        };
        return new RenewResponse1(response);
    }

    UnsubscribeResponse1 ISubscriptionManager.Unsubscribe(UnsubscribeRequest request)
    {
        // Closing waits until the operation completes, so this reply can still go out through the
        // host that is about to close.
        OperationContextExtensions.RunAfterOperationCompleted(OperationContext.Current, CloseAsync);
        var respose = new UnsubscribeResponse();
        return new UnsubscribeResponse1(respose);
    }

    private async Task OpenAsync(string bindAddress, string plainOnvifUserPassword)
    {
        // Only the first call can move the state from Created to Opened. Any later call throws.
        if (Interlocked.CompareExchange(ref state, StateOpened, StateCreated) != StateCreated)
        {
            throw new InvalidOperationException("Cannot open SubscriptioManager, initial state is invalid");
        }

        // Failures are logged and swallowed. The state stays Opened, so a later close will still
        // run its teardown.
        try
        {
            var contractType = typeof(ISubscriptionManager);
            serviceHost = OnvifServiceHostFactory.CreateServiceHost(this, contractType, bindAddress, plainOnvifUserPassword, OnvifConstants.Soap12WsAddressing10Version);
            await Task.Factory.FromAsync(serviceHost.BeginOpen, serviceHost.EndOpen, null);

            eventForwarder.RenewSubscription();
        }
        catch (Exception exception)
        {
            OnvifLog.LogInfoException(exception, "Failed to open ONVIF events Subscription Manager");
        }
    }

    private async Task CloseAsync()
    {
        // If both the timer and Unsubscribe call close, only the first one moves the state from
        // Opened to Closed. The second returns early. Closing a manager that was never opened
        // throws.
        var previousState = Interlocked.CompareExchange(ref state, StateClosed, StateOpened);
        if (previousState == StateClosed)
        {
            return;
        }

        if (previousState == StateCreated)
        {
            throw new InvalidOperationException("Cannot close not initialized SubscriptionManager");
        }

        // The runner is disposed first so expiry cannot fire again, then the forwarder. If any
        // step fails, the host is aborted instead of being closed gracefully.
        try
        {
            terminationRunner.Dispose();
            eventForwarder.Dispose();
            await Task.Factory.FromAsync(serviceHost.BeginClose, serviceHost.EndClose, null);
        }
        catch (Exception exception)
        {
            OnvifLog.LogInfoException(exception, "Failed to close ONVIF events Subscription Manager, aborting instead");
            serviceHost.Abort();
        }
    }
}
