/*
 * REST parameters for a scenario action that sets a camera output. ToAction builds a
 * SetCameraOutputAction from the two fields.
 */
using System;
using Gardalor;
using Gardalor.Action_;
using ConfigStorage.Rest.Objects;
using ConfigStorage.Rest.Objects.Channels.Scenarios;
namespace ConfigStorage.Rest.Objects.Channels.Scenarios {
	[Serializable]
	class RestExecutingCameraOutputActionParams : RestActionParams {
		/// <summary>
		/// Becomes the action's PortID; OutputValue becomes its Value.
		/// </summary>
		public int OutputNumber;
		public int OutputValue;

		public override RestScenarioActionType GetScenarioActionType() {
			return RestScenarioActionType.ExecutingCameraOutput;
		}
		public override IAction ToAction() {
			return new SetCameraOutputAction() { PortID = OutputNumber, Value = OutputValue };
		}
	}
}
