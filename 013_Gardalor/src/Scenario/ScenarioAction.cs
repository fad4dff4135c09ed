using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Gardalor.Action_;
using Gardalor.Config;

namespace Gardalor.Scenario
{
    /// <summary>
    /// One step of a channel's scenario: the action that the server runs when the event comes (and its conditions
    /// hold), on the channels of ChannelIdList (or all of them with UseBroadcast), at most once per RepeatIntervalMs.
    /// </summary>
    [Serializable]
    public class ScenarioAction
    {
        public ScenarioAction()
        {
            Conditions = new List<ScenarioCondition>();
            ChannelIdList = new List<Guid>();
            Restrictions = new ScenarioRestrictions();
        }

        public IAction Action { get; set; }

        /// <summary>The conditions on the event's fields, all of which must hold.</summary>
        public List<ScenarioCondition> Conditions { get; set; }

        /// <summary>The channel whose event starts the action.</summary>
        public Guid OwnerChannelId { get; set; }

        /// <summary>The channels the action works on.</summary>
        public List<Guid> ChannelIdList { get; set; }

        public bool UseBroadcast { get; set; }

        /// <summary>The least time between two runs; 0 runs it on every event.</summary>
        public int RepeatIntervalMs { get; set; }

        public ScenarioRestrictions Restrictions { get; set; }

        /// <summary>A deep copy (the action and its settings included).</summary>
        public ScenarioAction CloneJson()
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return (ScenarioAction)formatter.Deserialize(stream);
            }
        }
    }

    /// <summary>When a scenario action may run: within its schedule (any time while it has none).</summary>
    [Serializable]
    public class ScenarioRestrictions
    {
        public WeekIntervals Schedule { get; set; }
    }

    /// <summary>How an event field is compared with a condition's value (two generations of names side by side).</summary>
    public enum ScenarioConditionComparison
    {
        Equal,
        NotEqual,
        Less,
        Smaller = Less,
        LessOrEqual,
        SmallerOrEqual = LessOrEqual,
        More,
        Bigger = More,
        MoreOrEqual,
        BiggerOrEqual = MoreOrEqual,
        Like
    }
}

namespace Gardalor.Config
{
    /// <summary>A condition of a scenario action: the event's field (by its order number) compared with a value.</summary>
    [Serializable]
    public class ScenarioCondition
    {
        public int FieldOrderNum { get; set; }

        public Gardalor.Scenario.ScenarioConditionComparison Comparison { get; set; }

        public object Value { get; set; }

        /// <summary>A value was chosen for the condition.</summary>
        public bool IsConfigured
        {
            get { return Value != null; }
        }
    }
}
