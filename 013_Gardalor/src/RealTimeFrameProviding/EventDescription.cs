using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// What the client knows of one registered event type: its id (the type's Guid), the name shown
    /// to the user and what its attributes say about scenarios and default actions.
    /// </summary>
    public class EventDescription
    {
        public Guid GUID { get; set; }

        /// <summary>Display name; empty for events that are not shown.</summary>
        public string GUIName { get; set; }

        /// <summary>Set by <see cref="EventNotUseInScenarios"/>.</summary>
        public bool NotUseInScenarios { get; set; }

        /// <summary>The event type's <see cref="EventActionByDefault"/> attributes.</summary>
        public List<EventActionByDefault> ActionsByDefault { get; set; } = new List<EventActionByDefault>();

        /// <summary>The event's fields by their number (see <see cref="Gardalor.Scenario.EventFieldDescription.DescribeFields"/>).</summary>
        public Dictionary<int, Gardalor.Scenario.EventFieldDescription> FieldsDescription { get; set; } = new Dictionary<int, Gardalor.Scenario.EventFieldDescription>();
    }
}
