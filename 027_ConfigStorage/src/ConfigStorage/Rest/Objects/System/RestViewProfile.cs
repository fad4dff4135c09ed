/*
 * A view profile for REST: a named grid layout whose items place a channel id at a grid index,
 * with the grid type written by enum name.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConfigStorage.Rest.Objects.System
{
    [Serializable]
    class RestViewProfileItem
    {
        public int GridIndex;
        public Guid ChannelId;
    }

    [Serializable]
    class RestViewProfile
    {
        public Guid Id;
        public string Name;
        [JsonConverter( typeof(StringEnumConverter) )]
        public GridTypes GridType;
        public List<RestViewProfileItem> ChannelsPositions;
    }
}
