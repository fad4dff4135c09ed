/*
 * Holds people counter settings as a REST payload. Every field is nullable so it can be left
 * unset, and the counting method is serialized by its enum name.
 */
using System;
using System.Windows;
using Newtonsoft.Json;
namespace ConfigStorage.Rest.Objects.Channels.PeopleCounting {
	[Serializable]
	class RestPeopleCounterSettings {
		public Boolean? Enabled;
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public RestPeopleCounterCountingMethod? CountingMethod;
		public Single?  ObjWidth;
		public Single?  ObjHeight;
		public Double?  LineBeginX;
		public Double?  LineBeginY;
		public Double?  LineEndX;
		public Double?  LineEndY;
		public Boolean? CountingInversedDirection;
	}
}
