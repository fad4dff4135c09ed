/*
 * Builds ONVIF Notify messages from core events. The topics are joined into one text node. Source
 * properties come from the channel configuration, and Data properties come from the raw event's
 * attribute-marked fields, read by reflection. Both sets are wrapped in a Message element, and
 * that element goes into a single NotificationMessageHolderType. Every XML node is created by the
 * builder's one _xmlDocument, so all parts share an owner document. NotificationMessageModel only
 * carries the event time and the two property sets from the gathering step to the XML step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

using Gardalor.ClientServer.Onvif.ServiceReferences.Event;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class OnvifNotificationBuilder
{
	/// <summary>
	/// Data set used when a raw event has no marked field. It is returned as this same shared
	/// instance, so callers must not modify it.
	/// </summary>
	internal static readonly Dictionary<string, string> DefaultProperties =
		new Dictionary<string, string>
		{
			{ "alert", "true" }
		};
	private readonly IChannelsConfigReader _channelsConfigReader;
	private readonly XmlDocument _xmlDocument = new XmlDocument();

	public OnvifNotificationBuilder(IChannelsConfigReader channelsConfigReader)
	{
		_channelsConfigReader = channelsConfigReader;
	}

	public Notify CreateNotificationMessage(CoreEvent onvifCompatibleEvent, string[] onvifEventTopics)
	{
		NotificationMessageModel model = GetNotificationMessageModel(onvifCompatibleEvent);
		// Topics become one pipe-separated string. For example, ["A/B", "C"] gives "A/B|C", and an
		// empty array gives an empty text node.
		string topics = string.Join("|", onvifEventTopics);
		XmlText topicsNode = _xmlDocument.CreateTextNode(topics);
		XmlElement messageElement = CreateMessageElement(model);
		return ProduceNotificationMessage(topicsNode, messageElement);
	}

	private static Notify ProduceNotificationMessage(XmlNode messageTopicsNode, XmlElement messageXml)
	{
		// The ConcreteSet dialect lets '|' combine several concrete topics, which is why the
		// topics were joined that way. The joined text node is the topic's only content.
		var topic = new TopicExpressionType
		{
			Dialect = "http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet",
			Any = new[] { messageTopicsNode }
		};

		var holder = new NotificationMessageHolderType
		{
			Topic = topic,
			Message = messageXml,
		};

		var holders = new[] { holder };

		return new Notify
		{
			NotificationMessage = holders
		};
	}

	private static Dictionary<string, string> ExtractOnvifEventFieldsWithValues(RawEvent rawEvent)
	{
		Dictionary<string, string> fields = null;
		// Reads the public and non-public instance fields of the event's runtime type. Private
		// fields declared on base types are not returned by this lookup.
		foreach (FieldInfo field in rawEvent.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			// Only fields that carry EventFieldIsUsedInOnvifAttribute become Data items, each
			// keyed by its field name.
			if (!(field.GetCustomAttribute(typeof(EventFieldIsUsedInOnvifAttribute)) is EventFieldIsUsedInOnvifAttribute))
			{
				continue;
			}
			object value = field.GetValue(rawEvent);
			string fieldValue = FormatFieldValue(field, value);

			// The dictionary is created lazily, so an event with no marked field falls back to
			// DefaultProperties.
			if (fields == null)
			{
				fields = new Dictionary<string, string>();
			}
			fields.Add(field.Name, fieldValue);
		}

		return fields ?? DefaultProperties;
	}

	private static string FormatFieldValue(FieldInfo field, object value)
	{
		// char[] fields are turned into their text instead of the array's type name.
		if (field.FieldType == typeof(char[]))
		{
			return new string((char[]) value);
		}

		if (field.FieldType == typeof(int))
		{
			Attribute enumDescription = field.GetCustomAttribute(typeof(EventEnumDescriptionForIntField));
			if (enumDescription != null)
			{
				// The int's digits are parsed into the attribute's enum type. For example, 2 gives
				// the name of the member whose value is 2, and a value with no matching member
				// stays as its digits.
				return Enum.Parse(((EventEnumDescriptionForIntField) enumDescription).EnumType, value.ToString()).ToString();
			}
		}

		// All other types use their own ToString, and a null value becomes an empty string.
		return value?.ToString() ?? string.Empty;
	}

	private NotificationMessageModel GetNotificationMessageModel(CoreEvent coreEvent)
	{
		Dictionary<string, string> sourceProperties = GetSourceProperties(coreEvent.ChannelId);
		Dictionary<string, string> dataProperties = ExtractOnvifEventFieldsWithValues(coreEvent.RawEvent);
		return new NotificationMessageModel(coreEvent.RawEvent.EventTime, sourceProperties, dataProperties);
	}

	private Dictionary<string, string> GetSourceProperties(Guid channelId)
	{
		ChannelFullConfig config = _channelsConfigReader.FindChannelConfig(channelId);
		// When no configuration is found, the source falls back to the "NotAvailable" name and the
		// Guid.Empty token instead of failing.
		string cameraName = config?.ChDef.Name ?? "NotAvailable";

		Guid sourceToken = config?.ChDef.Id ?? Guid.Empty;

		return new Dictionary<string, string>
		{
			{
				"CameraName", cameraName
			},
			{
				"VideoSourceToken", sourceToken.ToString()
			}
		};
	}

	private XmlElement CreateMessageElement(NotificationMessageModel model)
	{
		XmlAttribute utcTime = _xmlDocument.CreateAttribute("UtcTime");
		// XmlConvert in Utc mode converts a local time to UTC and writes it with a Z suffix.
		utcTime.Value = XmlConvert.ToString(model.EventTime, XmlDateTimeSerializationMode.Utc);

		XmlAttribute propertyOperation = _xmlDocument.CreateAttribute("PropertyOperation");
		propertyOperation.Value = "Changed";

		// Elements use the ONVIF schema namespace, while their attributes are created without a
		// namespace.
		XmlElement message = _xmlDocument.CreateElement("Message", "http://www.onvif.org/ver10/schema");
		message.Attributes.Append(utcTime);
		message.Attributes.Append(propertyOperation);

		XmlElement source = _xmlDocument.CreateElement("Source", "http://www.onvif.org/ver10/schema");
		foreach (KeyValuePair<string, string> property in model.SourceProperties)
		{
			XmlElement item = CreateSimpleItem(property.Key, property.Value);
			source.AppendChild(item);
		}

		XmlElement data = _xmlDocument.CreateElement("Data", "http://www.onvif.org/ver10/schema");
		foreach (KeyValuePair<string, string> property in model.DataProperties)
		{
			XmlElement item = CreateSimpleItem(property.Key, property.Value);
			data.AppendChild(item);
		}

		// Source is appended before Data, so the children serialize in that order.
		message.AppendChild(source);
		message.AppendChild(data);
		return message;
	}

	/// <summary>
	/// Each property becomes a SimpleItem element carrying Name and Value attributes.
	/// </summary>
	private XmlElement CreateSimpleItem(string name, string value)
	{
		XmlAttribute nameAttribute = _xmlDocument.CreateAttribute("Name");
		nameAttribute.Value = name;

		XmlAttribute valueAttribute = _xmlDocument.CreateAttribute("Value");
		valueAttribute.Value = value;

		XmlElement item = _xmlDocument.CreateElement("SimpleItem", "http://www.onvif.org/ver10/schema");
		item.Attributes.Append(nameAttribute);
		item.Attributes.Append(valueAttribute);
		return item;
	}

	/// <summary>
	/// Holds the dictionaries it is given by reference, without copying them.
	/// </summary>
	private class NotificationMessageModel
	{
		private readonly DateTime _eventTime;
		private readonly IDictionary<string, string> _sourceProperties;
		private readonly IDictionary<string, string> _dataProperties;

		public NotificationMessageModel(DateTime eventTime, IDictionary<string, string> sourceProperties, IDictionary<string, string> dataProperties)
		{
			_eventTime = eventTime;
			_sourceProperties = sourceProperties;
			_dataProperties = dataProperties;
		}

		public DateTime EventTime
		{
			get
			{
				return _eventTime;
			}
		}

		public IDictionary<string, string> SourceProperties
		{
			get
			{
				return _sourceProperties;
			}
		}

		public IDictionary<string, string> DataProperties
		{
			get
			{
				return _dataProperties;
			}
		}
	}
}
