/*
 * Event data pairing a Message with whether it is incoming. Both values are set once in the
 * constructor and are read-only afterwards.
 */
namespace Configurator.OtrsMessenger
{
    using System;

    internal class NewMessageEventArgs : EventArgs
    {
        public NewMessageEventArgs(Message message, bool isIncoming)
        {
            _isIncoming = isIncoming;
            Message = message;
        }

        private readonly bool _isIncoming;

        public Message Message { get; private set; }

        public bool IsIncoming
        {
            get
            {
                return _isIncoming;
            }
        }
    }
}
