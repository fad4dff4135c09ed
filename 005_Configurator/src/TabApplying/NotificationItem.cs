using System;

namespace Gardalor.ClientServer.Config
{
    public enum NotificationType
    {
        Error,
        Warning
    }

    /// <summary>Who raised a notification of the configuration check.</summary>
    public enum NotificationInitiatorType
    {
        Configurator,
        Server
    }

    /// <summary>An error or a warning that the check of a configuration found.</summary>
    [Serializable]
    public class NotificationItem
    {
        public NotificationItem(NotificationType type, NotificationInitiatorType initiator, string description)
        {
            Type = type;
            Initiator = initiator;
            Description = description;
        }

        public NotificationType Type { get; }

        public NotificationType NotificationType
        {
            get { return Type; }
        }

        public NotificationInitiatorType Initiator { get; }

        public string Description { get; set; }
    }

    /// <summary>A notification with the part of the check that raised it.</summary>
    [Serializable]
    public class Notification : NotificationItem
    {
        public Notification(NotificationType type, NotificationInitiatorType initiator, string source, string description)
            : base(type, initiator, description)
        {
            Source = source;
        }

        public string Source { get; }
    }
}
