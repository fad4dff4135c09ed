/*
 * Scenario action parameters exchanged over REST: each subclass reports its RestScenarioActionType
 * and builds the matching IAction, while the base class throws NotSupportedException from both
 * methods.
 */
using System;
using Gardalor.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Gardalor.Action_;

namespace ConfigStorage.Rest.Objects.Channels.Scenarios
{
    [Serializable]
    class RestActionParams
    {
        /// <summary>
        /// Only subclasses can be converted; code holding a plain RestActionParams gets an
        /// exception here instead of an action type.
        /// </summary>
        public virtual RestScenarioActionType GetScenarioActionType()
        {
            throw new NotSupportedException();
        }

        public virtual IAction ToAction()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Inherited by every subclass, but neither subclass passes it into the action it builds.
        /// </summary>
        public int RepeatIntervalMs;
    }
    [Serializable]
    class RestAlarmGenerationActionParams : RestActionParams
    {
        public override RestScenarioActionType GetScenarioActionType()
        {
            return RestScenarioActionType.AlarmGeneration;
        }

        public override IAction ToAction()
        {
            return new GenerateAlarmAction();
        }
    }

    [Serializable]
    class RestArchiveRecordingOffActionParams : RestActionParams
    {
        public override RestScenarioActionType GetScenarioActionType()
        {
            return RestScenarioActionType.ArchiveRecordingOff;
        }

        public override IAction ToAction()
        {
            // The recording stop is tagged as stopped by a scenario, like the start.
            return new DisableRecAction( Gardalor.RecordInitiatorTypes.Scenario );
        }
    }
}
