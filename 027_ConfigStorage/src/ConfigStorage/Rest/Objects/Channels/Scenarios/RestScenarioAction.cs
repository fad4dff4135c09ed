/*
 * One scenario action in REST form: a type tag plus a JSON body whose class the tag selects.
 */
using System;
using Newtonsoft.Json;
namespace ConfigStorage.Rest.Objects.Channels.Scenarios {
	[Serializable]
	class RestScenarioAction {
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public RestScenarioActionType ActionType;
		public string ActionBodyJson;
	}
	
}
