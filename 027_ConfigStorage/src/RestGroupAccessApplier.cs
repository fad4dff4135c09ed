/*
 * Applies a REST group description onto a UserGroup and, for channel rights, onto the shared
 * CommonConfig, with one static method per option block. In every block a null block or a null
 * field leaves the current setting untouched, so a request can update only part of a group.
 * Channel lists replace rather than merge: every channel in the config is first forbidden, then
 * only the listed IDs are allowed. The web, channel-access and workplace blocks skip admin groups,
 * and the junior-admin block runs only for junior admins. GetConfiguringType maps the group's
 * flags back to a configuring type.
 */
using System;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;

/// <summary>
/// Holds no state; each method works only on the objects passed to it.
/// </summary>
class RestGroupAccessApplier {
	/// <summary>
	/// Derives the role flags from the configuring type: anything but Operator may configure, and
	/// only SeniorAdmin gets full access. For example, JuniorAdmin gives CanConfigure true and
	/// FullConfigAccess false.
	/// </summary>
	public static void ModifyConfiguringType(CommonConfig config, UserGroup userGroup, RestGroup restGroup) {
		// A missing type leaves the role flags and the channel grants unchanged.
		if (!restGroup.ConfiguringType.HasValue) { return; }

		userGroup.CanConfigure   = restGroup.ConfiguringType.Value != ConfiguringType.Operator;
		userGroup.FullConfigAccess  = restGroup.ConfiguringType.Value == ConfiguringType.SeniorAdmin;
		// A senior admin also gets the default permissions plus realtime, archive and
		// configuration rights on every channel present in the config at this moment.
		if (restGroup.ConfiguringType.Value == ConfiguringType.SeniorAdmin) {
			userGroup.GrantDefaultPermissions();
			foreach (var channel in config.ChannelsConfig.SecChannels) {
				var channelId = channel.Id;
				config.AllowRTchannel           (channelId, userGroup);
				config.AllowArchiveChannel      (channelId, userGroup);
				config.AllowChannelToConfigure  (channelId, userGroup);
			}
		}
	}
	/// <summary>
	/// Copies each web and mobile flag that is present. Admin groups return early, so these flags
	/// are never changed for them here.
	/// </summary>
	public static void ModifyWebAndMobileOptions(RestGroup restGroup, UserGroup userGroup) {
		var options = restGroup.WebAndMobileOptions;
		if (options == null || userGroup.IsAdmin) { return; }
		if(options.TranscodedVideoFromMobileServerEnabled.HasValue) {
			userGroup.CanGetTranscodedVideoFromMobileServer = options.TranscodedVideoFromMobileServerEnabled.Value;
		}
		if(options.VideoViaWebEnabled.HasValue) {
			userGroup.CanAccessVideoViaWeb = options.VideoViaWebEnabled.Value;
		}
		if(options.MobilePushReceivingEnabled.HasValue) {
			userGroup.CanReceiveMobilePush = options.MobilePushReceivingEnabled.Value;
		}
	}
	/// <summary>
	/// Updates realtime and archive channel rights. A null list keeps that kind of access as it is,
	/// while any list, even an empty one, replaces it. Example: with channels A, B and C configured
	/// and ChannelsRealtimeAllowed = [B], A and C end up forbidden for realtime and B allowed, and
	/// an empty list forbids all three.
	/// </summary>
	public static void ModifyChnannelAccessOptions(CommonConfig config, RestGroup restGroup, UserGroup userGroup) {
		var options = restGroup.ChannelsAccessOptions;
		if (options == null || userGroup.IsAdmin) { return; }
		// Set independently of the two channel lists below.
		if (options.AllowedOnePermissionForRealtimeAndArchiveEnabled.HasValue) {
			userGroup.IsOnePermission = options.AllowedOnePermissionForRealtimeAndArchiveEnabled.Value;
		}
		if (options.ChannelsRealtimeAllowed != null) {
			// Forbidding every channel first makes channels missing from the list lose access, so
			// this loop has to run before the allow loop.
			foreach (var channel in config.ChannelsConfig.SecChannels) {
				config.ForbidRTchannel(channel.Id, userGroup);
			}
			foreach (var channelId in options.ChannelsRealtimeAllowed) {
				config.AllowRTchannel(channelId, userGroup);
			}
		}
		// Same replace pattern for archive access; it is independent of the realtime list.
		if (options.ChannelsArchiveAllowed != null) {
			foreach (var channel in config.ChannelsConfig.SecChannels) {
				config.ForbidArchiveChannel(channel.Id, userGroup);
			}
			foreach (var channelId in options.ChannelsArchiveAllowed) {
				config.AllowArchiveChannel(channelId, userGroup);
			}
		}
	}
	/// <summary>
	/// Runs only for junior admins; other groups keep these settings untouched.
	/// </summary>
	public static void ModifyConfiguringJuniorAdminOptions(CommonConfig config, RestGroup restGroup, UserGroup userGroup) {
		var options = restGroup.ConfiguringJuniorAdminOptions;
		if(options == null || !userGroup.IsJuniorAdmin) { return; }

		if(options.ConfigureAccessToNewCameraEnabled.HasValue) {
			userGroup.CanAccessNewCamera = options.ConfigureAccessToNewCameraEnabled.Value;
		}
		// Replaces the set of channels the group may configure, using the same
		// forbid-all-then-allow order as channel access.
		if (options.ConfigureChannelsAllowed != null) {
			foreach (var channel in config.ChannelsConfig.SecChannels) {
				config.ForbidChannelToConfigure(channel.Id, userGroup);
			}
			foreach (var channelId in options.ConfigureChannelsAllowed) { 
				config.AllowChannelToConfigure(channelId, userGroup);
			}
		}
		if(options.ConfigureVideowallEnabled.HasValue) {
			userGroup.CanConfigureVideowall = options.ConfigureVideowallEnabled.Value;
		}
		if(options.ConfigureChannelsEnabled.HasValue) {
			userGroup.CanConfigureChannels = options.ConfigureChannelsEnabled.Value;
		}
		if(options.ConfigureAddChannelsEnabled.HasValue) {
			userGroup.CanAddCameras = options.ConfigureAddChannelsEnabled.Value;
		}
		if(options.ConfigureModifyChannelsEnabled.HasValue) {
			userGroup.CanModifyCameras = options.ConfigureModifyChannelsEnabled.Value;
		}
		if(options.ConfigureServersEnabled.HasValue) {
			userGroup.CanConfigureServers = options.ConfigureServersEnabled.Value;
		}
		if(options.ConfigureRemoveChannelsEnabled.HasValue) {
			userGroup.CanRemoveChannels = options.ConfigureRemoveChannelsEnabled.Value;
		}
	}
	/// <summary>
	/// Copies each present workplace field onto the group; admin groups are skipped. Fields are
	/// written in order, so when a check further down throws, the fields before it have already
	/// been changed on the group.
	/// </summary>
	public static void ModifyWorkplaceOptions(UserGroup userGroup, RestGroup restGroup) {
		var workplaceOptions = restGroup.WorkplaceOptions;
		if(workplaceOptions == null || userGroup.IsAdmin) { return; }
		if (workplaceOptions.ShutdownEnabled.HasValue) {
			userGroup.CanShutdown = workplaceOptions.ShutdownEnabled.Value;
		}
		if (workplaceOptions.ChangeChannelModeEnabledEnabled.HasValue) {
			userGroup.CanChangeChannelMode = workplaceOptions.ChangeChannelModeEnabledEnabled.Value;
		}
		if (workplaceOptions.ManageRecEnabled.HasValue) {
			userGroup.CanManageRec = workplaceOptions.ManageRecEnabled.Value;
		}
		if (workplaceOptions.AccessExpertModeEnabled.HasValue) {
			userGroup.CanAccessExpertMode = workplaceOptions.AccessExpertModeEnabled.Value;
		}
		if (workplaceOptions.PtzEnabled.HasValue) {
			userGroup.CanPTZ = workplaceOptions.PtzEnabled.Value;
		}
		if (workplaceOptions.ReceiveSoundEnabled.HasValue) {
			userGroup.CanReceiveSound = workplaceOptions.ReceiveSoundEnabled.Value;
		}
		if (workplaceOptions.TransmitSoundEnabled.HasValue) {
			userGroup.CanTransmitSound = workplaceOptions.TransmitSoundEnabled.Value;
		}
		if (workplaceOptions.ReportsEnabled.HasValue) {
			userGroup.CanAccessReports = workplaceOptions.ReportsEnabled.Value;
		}
		if (workplaceOptions.AnalystPluginsEditingEnabled.HasValue) {
			userGroup.CanAccessEditingAnalystPluginsInClient = workplaceOptions.AnalystPluginsEditingEnabled.Value;
		}
		if (workplaceOptions.ConfigurationEnabled.HasValue) {
			userGroup.CanConfigureWorkplace = workplaceOptions.ConfigurationEnabled.Value;
		}
		if (workplaceOptions.ExportVideoToAviEnabled.HasValue) {
			userGroup.CanExportVideoToAvi = workplaceOptions.ExportVideoToAviEnabled.Value;
		}
		if (workplaceOptions.ExportVideoEnabled.HasValue) {
			userGroup.CanUseArchiveExport = workplaceOptions.ExportVideoEnabled.Value;
		}
		if (workplaceOptions.ReceiveMainStreamEnabled.HasValue) {
			userGroup.CanReceiveMainStream = workplaceOptions.ReceiveMainStreamEnabled.Value;
		}
		if (workplaceOptions.UnifiedLogEnabled.HasValue) {
			userGroup.CanAccessUnifiedLog = workplaceOptions.UnifiedLogEnabled.Value;
		}
		if (workplaceOptions.ArchiveMarksEnabled.HasValue) {
			userGroup.CanAccessArchiveMarks = workplaceOptions.ArchiveMarksEnabled.Value;
		}
		if (workplaceOptions.InteractiveSearchEnabled.HasValue) {
			userGroup.CanAccessSearch = workplaceOptions.InteractiveSearchEnabled.Value;
		}
		if (workplaceOptions.UnifiedLogAccessToAllUsersEnabled.HasValue) {
			userGroup.CanAccessToAllUsersInUnifiedLog = workplaceOptions.UnifiedLogAccessToAllUsersEnabled.Value;
		}
		if (workplaceOptions.PlansEnabled.HasValue) {
			userGroup.CanAccessPlans = workplaceOptions.PlansEnabled.Value;
		}
		if (workplaceOptions.UnifiedLogForbiddenEventTypes.HasValue) {
			userGroup.ForbiddenEventTypesInUnifiedLog = workplaceOptions.UnifiedLogForbiddenEventTypes.Value;
		}
		if (workplaceOptions.ChangePasswordEnabled.HasValue) {
			userGroup.CanChangePassword = workplaceOptions.ChangePasswordEnabled.Value;
		}
		if (workplaceOptions.VideowallBrowsingEnabled.HasValue) {
			userGroup.CanBrowsingVideowall = workplaceOptions.VideowallBrowsingEnabled.Value;
		}
		if (workplaceOptions.ChatReceiveMessagesEnabled.HasValue) {
			userGroup.MessengerCanReceiveMessages = workplaceOptions.ChatReceiveMessagesEnabled.Value;
		}
		if (workplaceOptions.ChatSendMessagesEnabled.HasValue) {
			userGroup.MessengerCanSendMessages = workplaceOptions.ChatSendMessagesEnabled.Value;
		}
		// The value must lie in -1..100 inclusive and is then cast directly to PtzPriorityLevel.
		// For example, 101 throws RestParsingException, while 50 is stored as
		// (PtzPriorityLevel)50.
		if (workplaceOptions.PtzPriority.HasValue) {
			int id = workplaceOptions.PtzPriority.Value;
			if (id < -1 || id > 100) {
				throw new RestParsingException(string.Format("field {0} should be from -1 to 100", nameof(RestGroupWorkplaceOptions.PtzPriority)));
			} else {
				userGroup.PtzPriority = (PtzPriorityLevel)id;
			}
		}
		// Lists with repeated entries are rejected. For example, [1, 2, 2] has 2 distinct values
		// against a count of 3, so it throws. An empty list passes and is stored as it is.
		if (workplaceOptions.GridTypesAllowed != null) {
			if(workplaceOptions.GridTypesAllowed.Distinct().Count() != workplaceOptions.GridTypesAllowed.Count()) {
				throw new RestParsingException(string.Format("field " + nameof(RestGroupWorkplaceOptions.GridTypesAllowed) + " has dublicate values"));
			}
			userGroup.GridTypesAllowed = workplaceOptions.GridTypesAllowed;
		}
		// Same duplicate check for forbidden analytic modules, and below for forbidden plans.
		if (workplaceOptions.AnaliticModulesForbidden != null) {
			if (workplaceOptions.AnaliticModulesForbidden.Distinct().Count() != workplaceOptions.AnaliticModulesForbidden.Count()) {
				throw new RestParsingException(string.Format("field " + nameof(RestGroupWorkplaceOptions.AnaliticModulesForbidden) + " has dublicate values"));
			}
			userGroup.ForbiddenAnaliticModules = workplaceOptions.AnaliticModulesForbidden;
		}
		if(workplaceOptions.PlansForbidden != null) {
			if (workplaceOptions.PlansForbidden.Distinct().Count() != workplaceOptions.PlansForbidden.Count()) {
				throw new RestParsingException(string.Format("field " + nameof(RestGroupWorkplaceOptions.PlansForbidden) + " has dublicate values"));
			}
			userGroup.ForbiddenPlans = workplaceOptions.PlansForbidden;
		}
	}
	/// <summary>
	/// Inverts the flag mapping of ModifyConfiguringType. Without the configure right the result is
	/// Operator whatever FullConfigAccess holds; with it, full access means SeniorAdmin and
	/// otherwise JuniorAdmin.
	/// </summary>
	public static ConfiguringType GetConfiguringType(UserGroup userGroup) {
		if (userGroup.CanConfigure) {
			if(userGroup.FullConfigAccess) {
				return ConfiguringType.SeniorAdmin;
			} else {
				return ConfiguringType.JuniorAdmin;
			}
		} else {
			return ConfiguringType.Operator;
		}
	}
}
