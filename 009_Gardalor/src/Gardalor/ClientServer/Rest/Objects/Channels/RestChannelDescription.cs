/*
 * Adds a channel's disabled flag, server bindings and parent sec object id; Order -2 places them
 * after the base class's Id and Name in the JSON.
 */
using System;
using Newtonsoft.Json;

namespace Gardalor.ClientServer.Rest.Objects.Channels
{
    [Serializable]
    public class RestChannelDescription : RestChannelBriefDescription
    {
        [JsonProperty(Order = -2)]
        public bool? Disabled;

        [JsonProperty(Order = -2)]
        public RestServerBindingsSettings ServerBindingsSettings;

        [JsonProperty(Order = -2)]
        public Guid? ParentSecObjectId;
    }
}
