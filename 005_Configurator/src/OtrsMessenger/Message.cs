/*
 * Serializable chat message; DateTimeSent is kept as text, not a parsed date.
 */
namespace Configurator.OtrsMessenger
{
    using System;

    [Serializable]
    public class Message
    {
        public string SenderUserName { get; set; }

        public string Text { get; set; }

        public string DateTimeSent { get; set; }
    }
}
