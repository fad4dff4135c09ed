namespace Configurator.OtrsMessenger
{
    using System;

    /// <summary>
    /// Sends the user's chat messages to the helpdesk and reports each message of the conversation (OtrsMessageSender).
    /// </summary>
    internal interface IMessageSender
    {
        void SendMessage(Message message);

        event EventHandler<NewMessageEventArgs> NewMessageEvent;
    }
}
