/*
 * Immutable row for the chat list. It copies a Message's text, sender and sent time, plus the
 * incoming flag the caller passes in. All setters are private, so the values are fixed at
 * construction.
 */
namespace Configurator.OtrsMessenger
{
    internal class DisplayedMessageViewModel
    {
        public DisplayedMessageViewModel(Message message, bool isIncoming)
        {
            MessageDateTime = message.DateTimeSent;
            MessageText = message.Text;
            IsIncoming = isIncoming;
            Sender = message.SenderUserName;
        }

        public bool IsIncoming
        {
            get;
            private set;
        }

        public string MessageDateTime
        {
            get;
            private set;
        }

        public string MessageText
        {
            get;
            private set;
        }

        public string Sender
        {
            get;
            private set;
        }
    }
}
