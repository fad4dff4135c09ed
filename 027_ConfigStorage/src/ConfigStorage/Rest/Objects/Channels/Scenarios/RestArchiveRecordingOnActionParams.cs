/*
 * REST parameters for a scenario action that turns archive recording on. ToAction builds an
 * EnableRecAction marked with the scenario initiator.
 */
using System;
using Gardalor;
using Gardalor.Action_;
using ConfigStorage.Rest.Objects;
using ConfigStorage.Rest.Objects.Channels.Scenarios;
namespace ConfigStorage.Rest.Objects.Channels.Scenarios {
	[Serializable]
	class RestArchiveRecordingOnActionParams : RestActionParams {
		/// <summary>
		/// Copied as-is into the action's TimeInterval.
		/// </summary>
		public int RecordingDurationMs;
		public override RestScenarioActionType GetScenarioActionType() {
			return RestScenarioActionType.ArchiveRecordingOn;
		}
		public override IAction ToAction() { return new EnableRecAction(RecordInitiatorTypes.Scenario) { TimeInterval = RecordingDurationMs }; }
	}
}
