using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

// Types of the client's model that this part's built files use, missing from the repository and written
// from their callers here with only the members that those call.

/// <summary>The base of the client's device-capability queries.</summary>
public abstract class DeviceCapabilityBase
{
}

/// <summary>A channel as the client describes it (ChannelFacade describes a configured channel).</summary>
public interface ChannelDescriptor
{
    /// <summary>The channel's external ports by port index.</summary>
    Dictionary<int, ExternalNetworkPortInfo> ExternalNetworkPorts { get; }
}

/// <summary>The text of an enum value's [Description], else its name.</summary>
internal static class EnumDescriptionHelper
{
    public static string GetDescription(System.Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        var attribute = field == null ? null : (System.ComponentModel.DescriptionAttribute)System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));
        return attribute != null ? attribute.Description : value.ToString();
    }
}

/// <summary>
/// The program's subscriptions to the system's events, and the events it raises (system events to the system-events
/// channel, a channel's events to that channel).
/// </summary>
public interface ISystemEventSubscriptionManager
{
    void GenerateCoreEventOnServer(CoreEvent coreEvent);

    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);

    void SubscribeSystemEvent(Guid subscriberId, NewChannelEventEventHandler handler);

    void UnsubscribeSystemEvent(Guid subscriberId);

    void UnsubscribeAll();
}
