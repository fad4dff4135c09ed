using System;

namespace Gardalor.MobilePush
{
    /// <summary>Why a push message is sent: by the server's own rules, or by a user's request.</summary>
    public enum MobilePushSendType
    {
        Automatic,
        Manual,
    }

    /// <summary>A push message to the mobile clients, as the server sends it.</summary>
    [Serializable]
    public class MobilePushRunnableMessage
    {
        public MobilePushSendType SendType { get; set; }
    }

    /// <summary>A mobile device that receives the server's push messages.</summary>
    [Serializable]
    public class MobilePushDeviceInfo
    {
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>Asks the server to push messages to the mobile clients.</summary>
    [Serializable]
    public class MobilePushRequest : ServerRequest
    {
        public MobilePushRequest(string serverUrl, AuthInfo authInfo, MobilePush.MobilePushRunnableMessage[] messagesToSend)
            : base(serverUrl, authInfo)
        {
            MessagesToSend = messagesToSend;
        }

        public MobilePush.MobilePushRunnableMessage[] MessagesToSend { get; set; }
    }
}
