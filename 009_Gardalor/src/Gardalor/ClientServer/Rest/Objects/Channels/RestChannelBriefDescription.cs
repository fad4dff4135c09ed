/*
 * Id and Name of a channel, whose Order of -3 puts them first in the JSON, ahead of a subclass's
 * fields.
 */
using System;
using Newtonsoft.Json;

namespace Gardalor.ClientServer.Rest.Objects.Channels
{
    [Serializable]
    public class RestChannelBriefDescription
    {
        [JsonProperty(Order = -3)]
        public Guid Id;

        [JsonProperty(Order = -3)]
        public string Name;
    }
}
