using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Localization;

namespace Gardalor.Scenario
{
    /// <summary>
    /// One field of an event type that the archive saves and the scenarios' conditions compare (by its number,
    /// <see cref="Gardalor.Config.ScenarioCondition.FieldOrderNum"/>), as the event's field attributes describe it.
    /// </summary>
    public class EventFieldDescription
    {
        /// <summary>
        /// The numbers below this one are the archive record's own columns, common to every event
        /// (<see cref="PredefinedFieldIds"/>, <see cref="RecordFields"/>); the event's fields follow, by their order.
        /// </summary>
        public const int FirstEventFieldNumber = 4;

        /// <summary>Display name; null for a field that is not shown.</summary>
        public string GUIName { get; set; }

        public ArchiveDbDataType Type { get; set; }

        /// <summary>The enum whose members the int field takes (<see cref="EventEnumDescriptionForIntField"/>), else null.</summary>
        public Type EnumDescription { get; set; }

        /// <summary>The analyst whose zones the field names (<see cref="EventGuidDescriptionForVideoAnalystZones"/>), else empty.</summary>
        public Guid GuidDescriptionForVideoAnalystGuid { get; set; }

        /// <summary>The value a new condition on the field starts with.</summary>
        public object DefaultValue { get; set; }

        /// <summary>The field is only compared for equality (an enum, a flag or a zone).</summary>
        public bool OnlyExactEqualityComparer { get; set; }

        /// <summary>
        /// The fields of the event type by their number: the record's own columns (no name), then each field marked
        /// <see cref="EventFieldSaveableOrScenariesUsable"/> at <see cref="FirstEventFieldNumber"/> plus its order.
        /// </summary>
        public static Dictionary<int, EventFieldDescription> DescribeFields(Type eventType, ILocalizationManager localization)
        {
            var result = new Dictionary<int, EventFieldDescription>();
            var lastNumber = FirstEventFieldNumber - 1;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = eventType; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    var saveable = field.GetCustomAttribute<EventFieldSaveableOrScenariesUsable>(true);
                    if (saveable == null)
                        continue;
                    var number = FirstEventFieldNumber + saveable.Order;
                    if (!result.ContainsKey(number))
                        result[number] = Describe(field, localization);
                    lastNumber = Math.Max(lastNumber, number);
                }
            }

            // The numbers run without gaps, as the editors walk them.
            for (var number = 0; number <= lastNumber; number++)
            {
                if (!result.ContainsKey(number))
                    result[number] = new EventFieldDescription { Type = number == (int)PredefinedFieldIds.EventTime ? ArchiveDbDataType.DateAndTime : ArchiveDbDataType.ByteArray };
            }

            return result;
        }

        private static EventFieldDescription Describe(FieldInfo field, ILocalizationManager localization)
        {
            var description = new EventFieldDescription();
            var localized = field.GetCustomAttribute<EventFieldLocalizedName>(true);
            var plain = field.GetCustomAttribute<EventFieldNameGUI>(true);
            if (localized != null)
                description.GUIName = localization.Translate(localized.Value);
            else if (plain != null)
                description.GUIName = plain is EventFieldLocalizedNameGUI ? localization.Translate(plain.Value) : plain.Value;

            var enumAttribute = field.GetCustomAttribute<EventEnumDescriptionForIntField>(true);
            description.EnumDescription = enumAttribute == null ? null : enumAttribute.EnumType;
            var zoneAttribute = field.GetCustomAttribute<EventGuidDescriptionForVideoAnalystZones>(true);
            description.GuidDescriptionForVideoAnalystGuid = zoneAttribute == null ? Guid.Empty : zoneAttribute.AnalystId;
            description.Type = zoneAttribute != null ? ArchiveDbDataType.VideoAnalystZone : GetDataType(field.FieldType);
            description.OnlyExactEqualityComparer = description.EnumDescription != null
                || description.Type == ArchiveDbDataType.Bool || description.Type == ArchiveDbDataType.VideoAnalystZone;
            description.DefaultValue = description.Type == ArchiveDbDataType.VideoAnalystZone || !field.FieldType.IsValueType
                ? null : Activator.CreateInstance(field.FieldType);
            return description;
        }

        private static ArchiveDbDataType GetDataType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum || type == typeof(int) || type == typeof(short) || type == typeof(byte))
                return ArchiveDbDataType.Int;
            if (type == typeof(long))
                return ArchiveDbDataType.Long;
            if (type == typeof(double) || type == typeof(float))
                return ArchiveDbDataType.Double;
            if (type == typeof(decimal))
                return ArchiveDbDataType.Decimal;
            if (type == typeof(bool))
                return ArchiveDbDataType.Bool;
            if (type == typeof(char))
                return ArchiveDbDataType.Char;
            if (type == typeof(string))
                return ArchiveDbDataType.String;
            if (type == typeof(DateTime))
                return ArchiveDbDataType.DateAndTime;
            if (type == typeof(Guid))
                return ArchiveDbDataType.Guid;
            if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(byte[]))
                return ArchiveDbDataType.VideoAnalystObjectsList;
            return ArchiveDbDataType.ByteArray;
        }
    }
}
