/// <summary>
/// Channel that hands out subscriptions and removes them by subscriber Guid.
/// </summary>
interface IDecodingChannel
{
    ChannelSubscription Subscribe(SubscriptionParameters parameters);

    void Unsubscribe(System.Guid subscriberId);
}
