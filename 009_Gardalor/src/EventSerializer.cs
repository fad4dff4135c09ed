/*
 * Serializes a core event for the archive. It looks up the event's description in the analytics
 * catalog, using the GUID of the raw event's runtime type as the key. The event, that description,
 * the channel, the categories and an optional overridden id are then wrapped in an envelope and
 * passed to a new archive serializer. A generic helper lists the enum members whose bits appear in
 * a flags mask, and a mutable holder keeps a named, typed value.
 */
using System;
using Gardalor.ClientServer.HttpApi;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal static class EnumHelper
{
    /// <summary>
    /// Each declared member of T is ANDed with flags, so a member whose value is zero never
    /// matches. A composite member matches if it shares any bit. For example, members A=1, B=2 and
    /// C=4 with flags 5 give A and C. T must be an enum whose underlying type is int, otherwise the
    /// unboxing cast throws.
    /// </summary>
    public static System.Collections.Generic.List<T> GetFlagValues<T>(int flags)
    {
        var values = new System.Collections.Generic.List<T>();
        foreach (T value in System.Enum.GetValues(typeof(T)))
        {
            if (((int)(object)value & flags) != 0)
            {
                values.Add(value);
            }
        }

        return values;
    }
}

public class EventSerializer
{
    public static string GetSerializedEvent(CoreEvent coreEvent, Guid? overriddenEventId, IChannelsConfigReader channelsConfigReader)
    {
        // A new serializer is built on each call from the given channel config reader.
        var serializer = new ArchiveEventSerializer(channelsConfigReader);
        // The catalog needs an entry for the raw event's exact runtime type, because its GUID is
        // the lookup key.
        var eventDescription = AnalyticsRegistry.GetEventCatalog().EventDescriptions[coreEvent.RawEvent.GetType().GUID];
        var rulePayload = new EventEnvelope(coreEvent.RawEvent, coreEvent.ChannelId, coreEvent.EventCategory, overriddenEventId, eventDescription);
        return serializer.SerializeEvent(rulePayload);
    }
}

/// <summary>
/// Immutable bundle that carries an event and its context into SerializeEvent.
/// </summary>
public sealed class EventEnvelope
{
    private readonly Guid channelId;
    private readonly Guid? overriddenEventId;

    public EventEnvelope(RawEvent rawEvent, Guid channelId, EventCategories eventCategories, Guid? overriddenEventId, EventDescription eventDescription)
    {
        RawEvent = rawEvent;
        this.channelId = channelId;
        EventCategories = eventCategories;
        this.overriddenEventId = overriddenEventId;
        EventDescription = eventDescription;
    }

    public RawEvent RawEvent { get; }

    public Guid ChannelId => channelId;

    public EventCategories EventCategories { get; }

    public Guid? OverriddenEventId => overriddenEventId;

    public EventDescription EventDescription { get; }
}

public sealed class EventDataItem
{
    private string name;
    private HttpEventDataType dataType;
    private object value;
    private Type valueType;

    public EventDataItem(string name, HttpEventDataType dataType, object value, Type valueType)
    {
        Name = name;
        DataType = dataType;
        Value = value;
        ValueType = valueType;
    }

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public HttpEventDataType DataType
    {
        get { return dataType; }
        set { dataType = value; }
    }

    public object Value
    {
        get { return value; }
        set { this.value = value; }
    }

    public Type ValueType
    {
        get { return valueType; }
        set { valueType = value; }
    }
}
