/*
 * Service contract that takes a batch of MobilePushRunnableMessage items to send.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushSender : IService
{
	void SendMessages(IEnumerable<MobilePushRunnableMessage> messages);
}
