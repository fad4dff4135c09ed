/*
 * Converts user groups between the configuration model and REST objects in both directions.
 * ToRestGroupDescription and ToRestGroup read a UserGroup, and ToRestGroup also reads the config's
 * channel bindings to list which channels the group may view or configure. ModifyConfig goes the
 * other way: it finds or creates the group in the CommonConfig and writes the REST values into it.
 * RestGroupAccessApplier decides the configuring type and applies each option block.
 */
using System.Collections.Generic;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;

internal class GroupConverter
{
	/// <summary>
	/// Short form with only identity and configuring type; it does not need the config because no
	/// channel lists are built.
	/// </summary>
	public RestGroupDescription ToRestGroupDescription(UserGroup userGroup)
	{
		return new RestGroupDescription()
		{
			Id = userGroup.Id,
			Name = userGroup.Name,
			ConfiguringType = RestGroupAccessApplier.GetConfiguringType(userGroup)
		};
	}

	public RestGroup ToRestGroup(UserGroup userGroup, CommonConfig config)
	{
		// The configuring type is worked out once and decides which option blocks exist: junior
		// admin options only for JuniorAdmin, and workplace, channel access and web/mobile options
		// for every type except SeniorAdmin.
		var configuringType = RestGroupAccessApplier.GetConfiguringType(userGroup);
		var restGroup = new RestGroup()
		{
			Id = userGroup.Id,
			Name = userGroup.Name,
			ConfiguringType = configuringType
		};

		// ConfigureChannelsAllowed starts empty and is filled by the channel loop below.
		restGroup.ConfiguringJuniorAdminOptions = 
			configuringType == ConfiguringType.JuniorAdmin ? new RestGroupConfiguringJuniorAdminOptions()
			{
				ConfigureAccessToNewCameraEnabled = userGroup.CanAccessNewCamera,
				ConfigureChannelsAllowed = new List<System.Guid>(),
				ConfigureVideowallEnabled = userGroup.CanConfigureVideowall,
				ConfigureChannelsEnabled = userGroup.CanConfigureChannels,
				ConfigureAddChannelsEnabled = userGroup.CanAddCameras,
				ConfigureModifyChannelsEnabled = userGroup.CanModifyCameras,
				ConfigureServersEnabled = userGroup.CanConfigureServers,
				ConfigureRemoveChannelsEnabled = userGroup.CanRemoveChannels,
			} : null;

		// A SeniorAdmin gets no workplace block; a null here means the block is absent, not that
		// every flag is off.
		restGroup.WorkplaceOptions = configuringType == ConfiguringType.SeniorAdmin ? null : new RestGroupWorkplaceOptions()
		{
			ShutdownEnabled = userGroup.CanShutdown,
			ChangeChannelModeEnabledEnabled = userGroup.CanChangeChannelMode,
			ManageRecEnabled = userGroup.CanManageRec,
			AccessExpertModeEnabled = userGroup.CanAccessExpertMode,
			PtzEnabled = userGroup.CanPTZ,
			ReceiveSoundEnabled = userGroup.CanReceiveSound,
			TransmitSoundEnabled = userGroup.CanTransmitSound,
			ReportsEnabled = userGroup.CanAccessReports,
			AnalystPluginsEditingEnabled = userGroup.CanAccessEditingAnalystPluginsInClient,
			ConfigurationEnabled = userGroup.CanConfigureWorkplace,
			ExportVideoToAviEnabled = userGroup.CanExportVideoToAvi,
			ExportVideoEnabled = userGroup.CanUseArchiveExport,
			ReceiveMainStreamEnabled = userGroup.CanReceiveMainStream,
			UnifiedLogEnabled = userGroup.CanAccessUnifiedLog,
			ArchiveMarksEnabled = userGroup.CanAccessArchiveMarks,
			InteractiveSearchEnabled = userGroup.CanAccessSearch,
			UnifiedLogAccessToAllUsersEnabled = userGroup.CanAccessToAllUsersInUnifiedLog,
			PlansEnabled = userGroup.CanAccessPlans,
			UnifiedLogForbiddenEventTypes = userGroup.ForbiddenEventTypesInUnifiedLog,
			ChangePasswordEnabled = userGroup.CanChangePassword,
			VideowallBrowsingEnabled = userGroup.CanBrowsingVideowall,
			ChatReceiveMessagesEnabled = userGroup.MessengerCanReceiveMessages,
			ChatSendMessagesEnabled = userGroup.MessengerCanSendMessages,
			PtzPriority = (int)userGroup.PtzPriority,
			GridTypesAllowed = userGroup.GridTypesAllowed,
			AnaliticModulesForbidden = userGroup.ForbiddenAnaliticModules,
			PlansForbidden = userGroup.ForbiddenPlans
		};

		// Both channel lists start empty and are filled from the channel bindings below.
		restGroup.ChannelsAccessOptions = configuringType == ConfiguringType.SeniorAdmin ? null : new RestGroupChannelsAccessOptions()
		{
			AllowedOnePermissionForRealtimeAndArchiveEnabled = userGroup.IsOnePermission,
			ChannelsRealtimeAllowed = new List<System.Guid>(),
			ChannelsArchiveAllowed = new List<System.Guid>(),
		};

		restGroup.WebAndMobileOptions = configuringType == ConfiguringType.SeniorAdmin ? null : new RestGroupWebAndMobileOptions()
		{
			TranscodedVideoFromMobileServerEnabled = userGroup.CanGetTranscodedVideoFromMobileServer,
			VideoViaWebEnabled = userGroup.CanAccessVideoViaWeb,
			MobilePushReceivingEnabled = userGroup.CanReceiveMobilePush
		};

		restGroup.Comment = userGroup.Comment;

		// Each bound channel whose binding does not forbid the group is added to the matching
		// list. The null-conditional calls skip lists whose block was not created, so a
		// SeniorAdmin gets no channel lists at all. A non-JuniorAdmin gets realtime and archive
		// lists but no configure list.
		foreach (var pair in config.ChannelsBindings)
		{
			if (pair.Value.IsRealTimeForbidden(userGroup) == false)
				restGroup.ChannelsAccessOptions?.ChannelsRealtimeAllowed.Add(pair.Key);

			if (pair.Value.IsArchiveForbidden(userGroup) == false)
				restGroup.ChannelsAccessOptions?.ChannelsArchiveAllowed.Add(pair.Key);

			if (pair.Value.IsConfigureForbidden(userGroup) == false)
				restGroup.ConfiguringJuniorAdminOptions?.ConfigureChannelsAllowed.Add(pair.Key);
		}

		return restGroup;
	}

	public void ModifyConfig(CommonConfig config, RestGroup restGroup)
	{
		// An unknown id, such as one sent by a client creating a group, makes a new group with
		// default permissions and adds it to the config before any field is applied.
		UserGroup group = config.GetGroupById(restGroup.Id);

		if (group == null)
		{
			group = new UserGroup();
			group.GrantDefaultPermissions();
			config.AddUserGroup(group);
		}

		// An empty id in the request keeps the group's existing or newly made id. Any other id is
		// written onto the group, so a new group takes the id the client asked for.
		if (restGroup.Id != System.Guid.Empty)
			group.Id = restGroup.Id;

		// Name is required only when neither the stored group nor the request has one, so an
		// update may leave Name out.
		if (string.IsNullOrWhiteSpace(group.Name) && string.IsNullOrWhiteSpace(restGroup.Name))
			throw new Gardalor.ClientServer.Rest.Exceptions.RestParsingException(string.Format("field {0} is required", "Name"));

		if (string.IsNullOrEmpty(restGroup.Name) == false)
			group.Name = restGroup.Name;

		// The configuring type is applied before the option blocks, and each applier reads the
		// group and request after the earlier steps have changed them.
		RestGroupAccessApplier.ModifyConfiguringType(config, group, restGroup);
		RestGroupAccessApplier.ModifyConfiguringJuniorAdminOptions(config, restGroup, group);
		RestGroupAccessApplier.ModifyWorkplaceOptions(group, restGroup);
		RestGroupAccessApplier.ModifyChnannelAccessOptions(config, restGroup, group);
		RestGroupAccessApplier.ModifyWebAndMobileOptions(restGroup, group);

		// A null comment leaves the stored comment as it is; an empty string clears it.
		if (restGroup.Comment != null)
			group.Comment = restGroup.Comment;
	}
}
