/*
 * User group objects for REST: RestGroup extends the id, name and configuring type of
 * RestGroupDescription with four option blocks for junior admin configuration rights, workplace
 * permissions, channel access and web and mobile access, plus a comment. Nearly every option is
 * nullable, so a field missing from the JSON body deserializes to null rather than to false or
 * zero.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConfigStorage.Rest.Objects.System
{
    [Serializable]
    class RestGroupDescription
    {
        /// <summary>
        /// Order -2 is below the default order of fields without one, so Id, Name and
        /// ConfiguringType come first in the JSON, ahead of the fields RestGroup adds.
        /// </summary>
        [JsonProperty(Order = -2)]
        public Guid Id;

        [JsonProperty(Order = -2)]
        public string Name;

        /// <summary>
        /// Written as the enum member name; a null value stays null.
        /// </summary>
        [JsonProperty(Order = -2)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ConfiguringType? ConfiguringType;
    }

    [Serializable]
    class RestGroupConfiguringJuniorAdminOptions
    {
        public bool? ConfigureAccessToNewCameraEnabled;
        public bool? ConfigureChannelsEnabled;
        public bool? ConfigureAddChannelsEnabled;
        public bool? ConfigureModifyChannelsEnabled;
        public bool? ConfigureServersEnabled;
        public bool? ConfigureRemoveChannelsEnabled;
        public List<Guid> ConfigureChannelsAllowed;
        public bool? ConfigureVideowallEnabled;
    }

    [Serializable]
    class RestGroupWorkplaceOptions
    {
        public bool? ConfigurationEnabled;
        public bool? ShutdownEnabled;
        public bool? ChangeChannelModeEnabledEnabled;
        public bool? ManageRecEnabled;
        public bool? AccessExpertModeEnabled;
        public bool? PtzEnabled;
        public bool? ReceiveSoundEnabled;
        public bool? TransmitSoundEnabled;
        public bool? ExportVideoEnabled;
        public bool? ExportVideoToAviEnabled;
        public bool? ReceiveMainStreamEnabled;
        public bool? UnifiedLogEnabled;
        public bool? UnifiedLogAccessToAllUsersEnabled;
        /// <summary>
        /// Unlike the Guid lists beside it, this is a single enum value, written by name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EventRootTypes? UnifiedLogForbiddenEventTypes;
        public bool? ArchiveMarksEnabled;
        public bool? InteractiveSearchEnabled;
        public bool? ReportsEnabled;
        public bool? AnalystPluginsEditingEnabled;
        public bool? PlansEnabled;
        public bool? VideowallBrowsingEnabled;
        public bool? ChatReceiveMessagesEnabled;
        public bool? ChatSendMessagesEnabled;
        public bool? ChangePasswordEnabled;
        /// <summary>
        /// A plain nullable int; no range is enforced on it here.
        /// </summary>
        public int? PtzPriority;
        /// <summary>
        /// ItemConverterType applies the string converter to each item, so allowed grid types
        /// appear as names in a JSON array.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<GridTypes> GridTypesAllowed;
        public List<Guid> AnaliticModulesForbidden;
        public List<Guid> PlansForbidden;
    }

    [Serializable]
    class RestGroupChannelsAccessOptions
    {
        public bool? AllowedOnePermissionForRealtimeAndArchiveEnabled;
        public List<Guid> ChannelsRealtimeAllowed;
        public List<Guid> ChannelsArchiveAllowed;
    }

    [Serializable]
    class RestGroupWebAndMobileOptions
    {
        public bool? MobilePushReceivingEnabled;
        public bool? TranscodedVideoFromMobileServerEnabled;
        public bool? VideoViaWebEnabled;
    }

    [Serializable]
    class RestGroup : RestGroupDescription
    {
        public RestGroupConfiguringJuniorAdminOptions ConfiguringJuniorAdminOptions;
        public RestGroupWorkplaceOptions WorkplaceOptions;
        public RestGroupChannelsAccessOptions ChannelsAccessOptions;
        public RestGroupWebAndMobileOptions WebAndMobileOptions;
        public string Comment;
    }
}
