/*
 * Factories for permission tab view models. They build the cameras and system trees in read-only
 * form, the analytics stage, the bot user list and the group editor. They also build the
 * per-channel groups editor, whose signature matches the camera factory's.
 */
using System;
using Gardalor.Config;
using Configurator.TabCameras;
using Configurator.TabPermissions.BotService;
using Configurator.TabPermissions.SystemTree;
using Configurator.TabPermissions.Cameras;
using Configurator.TabPermissions.Analytics;
using Configurator.TabPermissions.Masters;

namespace Configurator.TabPermissions
{
	internal interface IPermissionsViewModelsFactory
	{
		GroupsPermissionsToOneChannelEditorVm CreateGroupsPermissionsToOneChannelEditorVm(bool applyChangesImmidiate, BasicCameraSettingsVm basicCameraSettingsVm, IPermissionsToOneChannelSettings permissionsToOneChannelSettings);
		BotUserListVm CreateBotUserListVm(BotServiceMonitoringVm botServiceMonitoringVm);
		ReadOnlyCamerasTreeVm CreateReadOnlyCamerasTreeVm();
		ReadOnlySystemPermissionsTreeVm CreateReadOnlySystemPermissionsTreeVm();
		AnalyticsStageVm CreateAnalyticsStageVm(bool isReadOnly);
		/// <summary>
		/// selectedStage defaults to null, while fromGroup is a required Guid.
		/// </summary>
		GroupsEditorVm CreateGroupsEditorVm(UserGroup userGroup, bool saveRights, Guid fromGroup, string title, string selectedStage = null);
	}
}
