/*
 * Declares a service that sends a batch of mobile push messages.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushSender : IService
{
    void SendPushMessages(IEnumerable<MobilePushRunnableMessage> messages);
}
