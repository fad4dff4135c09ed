/*
 * Sends client-supplied mobile push messages through the injected sender, marking each one as a
 * manual send; when no sender is available the request is silently ignored.
 */
using System.Linq;
using Gardalor.MobilePush;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(
        NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
    public class MobilePushRequestProcessor : RequestProcessor<MobilePushRequest>
    {
        private readonly IMobilePushSender _mobilePush;

        #region Constructors & Destructor

        public MobilePushRequestProcessor(IMobilePushSender mobilePush)
        {
            _mobilePush = mobilePush;
        }

        #endregion

        protected override void ProcessRequestInternal(MobilePushRequest request)
        {
            if(_mobilePush == null) return;
            foreach (var x in request.MessagesToSend)
            {
                // Every message is forced to Manual, whatever type the client set, before the list
                // is handed to the sender.
                x.SendType = MobilePushSendType.Manual;
            }
            _mobilePush.SendMessages(request.MessagesToSend.ToList());
        }
    }
}
