/*
 * User objects for REST: the description carries id, group and login, and RestUser adds type,
 * block state, comment and an optional new password.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConfigStorage.Rest.Objects.System
{
    [Serializable]
    class RestUserDescription
    {
        [JsonProperty(Order = -2)]
        public Guid Id;

        [JsonProperty(Order = -2)]
        public Guid GroupId;

        [JsonProperty(Order = -2)]
        public string Login;
    }

    [Serializable]
    class RestUser: RestUserDescription
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public RestUserType? UserType;

        public bool? UserBlocked;

        public string Comment;

        /// <summary>
        /// Left out of the JSON when null, so reading a user emits no password field.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NewPassword;
    }
}
