/*
 * Holds one notification's type, initiator type, initiator name and description; everything except
 * the description is fixed at construction.
 */
using Gardalor.ClientServer.Config;

public class NotificationInfo
{
    /// <summary>
    /// Builds a notification with an empty initiator name by chaining to the four-argument
    /// constructor.
    /// </summary>
    public NotificationInfo(NotificationType type, NotificationInitiatorType initiatorType, string description)
        : this(type, initiatorType, string.Empty, description)
    {
    }

    public NotificationInfo(NotificationType type, NotificationInitiatorType initiatorType, string initiatorName, string description)
    {
        _notificationType = type;
        _initiatorType = initiatorType;
        Description = description;
        _initiatorName = initiatorName;
    }


    private readonly NotificationType _notificationType;
    public NotificationType NotificationType
    {
        get { return _notificationType; }
    }

    private readonly NotificationInitiatorType _initiatorType;
    public NotificationInitiatorType InitiatorType
    {
        get { return _initiatorType; }
    }

    private readonly string _initiatorName;
    public string InitiatorName
    {
        get { return _initiatorName; }
    }

    /// <summary>
    /// This is the only mutable field, so a caller can reword the description after the
    /// notification is created.
    /// </summary>
    private string _description;
    public string Description
    {
        get { return _description; }
        set { _description = value; }
    }
}
