using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.ClientServer.HttpApi;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Newtonsoft.Json;

/// <summary>What the server has registered: its device types (camera drivers) and the events that it knows.</summary>
public class EventCatalog
{
    /// <summary>The device types by id; the server's plug-in loading fills it.</summary>
    public Dictionary<Guid, DevType_RegInfo> RegisteredDevices { get; private set; } = new Dictionary<Guid, DevType_RegInfo>();

    /// <summary>The events by the GUID of their type; the server's plug-in loading fills it.</summary>
    public Dictionary<Guid, EventDescription> EventDescriptions { get; private set; } = new Dictionary<Guid, EventDescription>();

    /// <summary>The analysers (analyst plug-ins) by id with the attribute that names them; the server's plug-in loading fills it.</summary>
    public Dictionary<Guid, AnalyserConfigAttribute> AnalysersConfigAttributes { get; private set; } = new Dictionary<Guid, AnalyserConfigAttribute>();

    /// <summary>The complex analysers (built of several analysers) by id, the same way.</summary>
    public Dictionary<Guid, AnalyserConfigAttribute> ComplexAnalysersConfigAttributes { get; private set; } = new Dictionary<Guid, AnalyserConfigAttribute>();
}

/// <summary>Describes an analyser's configuration: the short name that lists and ONVIF show for it.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class AnalyserConfigAttribute : Attribute
{
    public string ShortName { get; set; }
}

/// <summary>The server's catalog of device types and events.</summary>
public static class AnalyticsRegistry
{
    private static readonly EventCatalog Catalog = new EventCatalog();

    public static EventCatalog GetEventCatalog()
    {
        return Catalog;
    }
}

/// <summary>
/// Writes an event for the HTTP clients: one JSON object a line with the event's id and name, its channel, category
/// and time, its comment and its data (the fields and properties that the event marks as used in the HTTP API).
/// </summary>
public class ArchiveEventSerializer
{
    private readonly IChannelsConfigReader _channelsConfigReader;

    public ArchiveEventSerializer(IChannelsConfigReader channelsConfigReader)
    {
        _channelsConfigReader = channelsConfigReader;
    }

    public string SerializeEvent(EventEnvelope envelope)
    {
        RawEvent rawEvent = envelope.RawEvent;
        string channelName = null;
        if (envelope.ChannelId != Guid.Empty && _channelsConfigReader != null)
        {
            var channel = _channelsConfigReader.FindChannelConfig(envelope.ChannelId);
            if (channel != null)
                channelName = channel.ChDef.Name;
        }
        var description = envelope.EventDescription;
        var data = GetDataItems(rawEvent).Select(item => new Dictionary<string, object>
        {
            { "name", item.Name },
            { "type", item.DataType.ToString() },
            { "value", item.Value }
        }).ToList();
        var json = new Dictionary<string, object>
        {
            { "eventId", envelope.OverriddenEventId ?? (description != null ? description.GUID : rawEvent.GetType().GUID) },
            { "eventName", description != null ? description.GUIName : rawEvent.GetType().Name },
            { "channelId", envelope.ChannelId },
            { "channelName", channelName },
            { "category", envelope.EventCategories.ToString() },
            { "time", rawEvent.EventTime.ToUniversalTime().ToString("o") },
            { "comment", rawEvent.Comment },
            { "data", data }
        };
        return JsonConvert.SerializeObject(json) + "\r\n";
    }

    private static IEnumerable<EventDataItem> GetDataItems(RawEvent rawEvent)
    {
        const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance;
        foreach (var field in rawEvent.GetType().GetFields(Flags).Where(f => f.IsDefined(typeof(EventFieldIsUsedInHttpApiAttribute), true)))
            yield return CreateItem(field.Name, field.FieldType, field.GetValue(rawEvent));
        foreach (var property in rawEvent.GetType().GetProperties(Flags).Where(p => p.IsDefined(typeof(EventPropertyIsUsedInHttpApiAttribute), true)))
            yield return CreateItem(property.Name, property.PropertyType, property.GetValue(rawEvent, null));
    }

    private static EventDataItem CreateItem(string name, Type type, object value)
    {
        HttpEventDataType dataType;
        if (type.IsEnum && type.IsDefined(typeof(FlagsAttribute), false))
        {
            dataType = HttpEventDataType.EnumCollection;
            value = value == null ? null : typeof(EnumHelper).GetMethod("GetFlagValues").MakeGenericMethod(type)
                .Invoke(null, new object[] { Convert.ToInt32(value) });
        }
        else if (type == typeof(DateTime))
            dataType = HttpEventDataType.DateTime;
        else if (type == typeof(string))
            dataType = HttpEventDataType.String;
        else if (type == typeof(Guid))
            dataType = HttpEventDataType.Guid;
        else if (type == typeof(byte[]))
            dataType = HttpEventDataType.Blob;
        else if (type.IsPrimitive || type.IsEnum || type == typeof(decimal))
            dataType = HttpEventDataType.Primitive;
        else
            dataType = HttpEventDataType.Unknow;
        return new EventDataItem(name, dataType, value, type);
    }
}
