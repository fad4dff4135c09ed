/*
 * Pairs a scenario's triggering event, serialized by enum name, with the actions it runs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace ConfigStorage.Rest.Objects.Channels.Scenarios {
	[Serializable]
	class RestScenario {
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] 
		public RestScenarioEventType EventType;
		public List<RestScenarioAction> Actions;
	}
}
