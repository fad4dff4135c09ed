/*
 * Builds the list of rights for a group's system permissions tree. Four header nodes (camera
 * access, configuration, client and external access) are created, placed in the returned list, and
 * then filled with child rights. Most child rights pair a localized title with a setter and a
 * getter from SystemTreeConfigEditor, passed as method groups, so the tree reads and writes
 * UserGroup properties through them. DisabledFeaturesInfo flags decide which optional nodes
 * appear, and the current group's junior-admin flag affects one configuration node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Localization.Strings.Configurator;

namespace Configurator.TabPermissions.SystemTree
{
    // The tab's view PermissionsEditor (this namespace) would shadow the strings class.
    using PermissionsEditor = Localization.Strings.Configurator.PermissionsEditor;

    static class SystemTreeBuilder
    {
        /// <summary>
        /// The returned order is camera, configure, client, external, which is the order of the Add
        /// calls. The Fill calls run in a different order and only add children to their own
        /// header.
        /// </summary>
        public static List<SystemRight> CreateSystemTree(DisabledFeaturesInfo disabledFeaturesInfo, UserGroup currentGroup)
        {
            var configureHeader = SystemRight.CreateHeaderRight(PermissionsEditor.ConfigureHeader);
            var cameraHeader = SystemRight.CreateHeaderRight(PermissionsEditor.CameraAccessHeader);
            var clientHeader = SystemRight.CreateHeaderRight(PermissionsEditor.ClientAccess);
            var externalHeader = SystemRight.CreateHeaderRight(PermissionsEditor.ExternalAccess);

            var headers = new List<SystemRight>();
            headers.Add(cameraHeader);
            headers.Add(configureHeader);
            headers.Add(clientHeader);
            headers.Add(externalHeader);

            FillClientRights(clientHeader, disabledFeaturesInfo);
            FillExternalComponentsAccessRights(externalHeader);
            FillCameraAccessRights(cameraHeader, disabledFeaturesInfo);
            FillConfigureSystemRights(configureHeader, disabledFeaturesInfo, currentGroup);
            return headers;
        }

        /// <summary>
        /// Adds camera access rights in this order: receive sound, transmit sound, change channel
        /// mode, PTZ control and record management. The PTZ node may also get priority-level
        /// children.
        /// </summary>
        static void FillCameraAccessRights(SystemRight cameraAccessRight, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            var canGetReceiveSoundRight = SystemRight.CreateRight(
                PermissionsEditor.CanReceiveSound,
                SystemTreeConfigEditor.SaveReceiveSoundRight,
                SystemTreeConfigEditor.GetReceiveSoundRight);
            cameraAccessRight.Children.Add(canGetReceiveSoundRight);

            var canGetTransmitSoundRight = SystemRight.CreateRight(
                PermissionsEditor.CanTransmitSound,
                SystemTreeConfigEditor.SaveTransmitSoundRight,
                SystemTreeConfigEditor.GetTransmitSoundRight);
            cameraAccessRight.Children.Add(canGetTransmitSoundRight);

            var canChangeSecurityStateSoundRight = SystemRight.CreateRight(
                PermissionsEditor.CanChangeChannelsModeRight,
                SystemTreeConfigEditor.SaveChangeGuardModeRight,
                SystemTreeConfigEditor.GetChangeGuardModeRight);
            cameraAccessRight.Children.Add(canChangeSecurityStateSoundRight);

            var canPTZRight = SystemRight.CreateRight(
                PermissionsEditor.CanPTZRight,
                SystemTreeConfigEditor.SaveControlPtzRight,
                SystemTreeConfigEditor.GetControlPtzRight);
            cameraAccessRight.Children.Add(canPTZRight);

            // The PTZ priority levels are added as children of the PTZ right only when
            // DisabledPtzPriority is false. Otherwise PTZ stays a plain on/off right.
            if (!disabledFeaturesInfo.DisabledPtzPriority)
            {
                List<SystemRight> levels = new List<SystemRight>();
                // Enum.GetValues returns an untyped Array, so OfType gives typed values before
                // they are iterated.
                foreach (PtzPriorityLevel level in Enum.GetValues(typeof(PtzPriorityLevel)).OfType<PtzPriorityLevel>().ToList())
                {
                    // NotUse gets no combobox entry. For example, if the enum declared NotUse plus
                    // three levels, PTZ would get three children.
                    if (level != PtzPriorityLevel.NotUse)
                    {
                        // Every level child uses the same getter and setter pair, so all of them
                        // read and write the single PtzPriority value of the group.
                        var levelItem = SystemRight.CreateComboboxRightFromEnum(
                        level,
                        SystemTreeConfigEditor.SaveControlPtzPriority,
                        SystemTreeConfigEditor.GetControlPtzPriority);
                        levels.Add(levelItem);
                    }
                }
                canPTZRight.Children.AddRange(levels);
            }

            var canManageRecRight = SystemRight.CreateRight(
                PermissionsEditor.CanManageRec,
                SystemTreeConfigEditor.SaveChangeRecordModeRight,
                SystemTreeConfigEditor.GetChangeRecordModeRight);
            cameraAccessRight.Children.Add(canManageRecRight);
        }

        /// <summary>
        /// Adds configuration rights: change password, then optionally general configuration,
        /// workplace configuration, optionally new-camera access, and editing data from analytic
        /// plugins.
        /// </summary>
        static void FillConfigureSystemRights(
            SystemRight configureRight, DisabledFeaturesInfo disabledFeaturesInfo, UserGroup currentGroup)
        {
            var canChangePassRight = SystemRight.CreateRight(
               PermissionsEditor.ChangePassRight,
               SystemTreeConfigEditor.SaveChangePassRight,
               SystemTreeConfigEditor.GetChangePassRight);
            configureRight.Children.Add(canChangePassRight);

            // The general configure right is added only when DisabledWorkMode is true.
            if (disabledFeaturesInfo.DisabledWorkMode)
            {
                var configureTreeRight = SystemRight.CreateRight(
           PermissionsEditor.CanConfigRight,
           SystemTreeConfigEditor.SaveConfigRight,
           SystemTreeConfigEditor.GetConfigRight);
                configureRight.Children.Add(configureTreeRight);
            }

            // CanConfigureWorkplaceRight
            var canConfigureWorkplaceRight = SystemRight.CreateRight(
                PermissionsEditor.CanConfigureWorkplace,
                SystemTreeConfigEditor.SaveConfigureWorkplaceRight,
                SystemTreeConfigEditor.GetConfigureWorkplaceRight);
            configureRight.Children.Add(canConfigureWorkplaceRight);

            // CanAccessNewCameraRight
            if (disabledFeaturesInfo.DisabledWorkMode || !currentGroup.IsJuniorAdmin)
            {
                // The condition above adds this right when work mode is disabled or the group is
                // not a junior admin. A junior-admin group with work mode enabled does not get it.
                // When DisabledWorkMode is true, the || stops before currentGroup is read.
                var canAccessNewCameraRight = SystemRight.CreateRight(
                    PermissionsEditor.CanAccessNewCamera,
                    SystemTreeConfigEditor.SaveAccessNewCameraRight,
                    SystemTreeConfigEditor.GetAccessNewCameraRight);
                configureRight.Children.Add(canAccessNewCameraRight);
            }

            // CanChangDataFromIntellectualPlugins
            var canChangDataFromIntellectualPluginsRight = SystemRight.CreateRight(
                PermissionsEditor.CanChangDataFromIntellectualPlugins,
                SystemTreeConfigEditor.SaveChangDataFromIntellectualPluginsRight,
                SystemTreeConfigEditor.GetChangDataFromIntellectualPluginsRight);
            configureRight.Children.Add(canChangDataFromIntellectualPluginsRight);
        }

        /// <summary>
        /// Adds two unconditional external rights: mobile push notifications and transcoded video
        /// from the mobile server.
        /// </summary>
        static void FillExternalComponentsAccessRights(SystemRight externalComponentsAccess)
        {
            var canGetMobilePush = SystemRight.CreateRight(
            PermissionsEditor.CanReceiveMobilePush,
            SystemTreeConfigEditor.SaveMobilePushValue,
            SystemTreeConfigEditor.GetMobilePushValue);
            externalComponentsAccess.Children.Add(canGetMobilePush);

            var canGetTranscodedVideoFromMobileServer = SystemRight.CreateRight(
           PermissionsEditor.CanConnectToMobileServer,
            SystemTreeConfigEditor.SaveMobileServerAccessValue,
            SystemTreeConfigEditor.GetMobileServerAccessValue);
            externalComponentsAccess.Children.Add(canGetTranscodedVideoFromMobileServer);
        }

        /// <summary>
        /// Adds client feature rights. The unified log, reports, archive marks, search, close
        /// client, archive export and expert mode rights always appear. Video wall, chat and plans
        /// depend on DisabledFeaturesInfo flags.
        /// </summary>
        static void FillClientRights(SystemRight clientFeaturesRight, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            // The two unified-log levels are combobox children. The all-users setter also turns on
            // the current-user flag, so choosing the wider level implies the narrower one.
            var unifiedLogContent = new List<SystemRight>
            {
                SystemRight.CreateComboboxRight(
                    title: PermissionsEditor.OnlyCurrentUserInUnifiedLog,
                    accessModeSetter: SystemTreeConfigEditor.SaveUnifiedLogRight,
                    accessModeGetter: SystemTreeConfigEditor.GetUnifiedLogRightValue),

                SystemRight.CreateComboboxRight(
                    title: PermissionsEditor.AllUsersInUnifiedLog,
                    accessModeSetter: SystemTreeConfigEditor.SaveAllUsersInUnifiedLogRight,
                    accessModeGetter: SystemTreeConfigEditor.GetAllUsersInUnifiedLogRightValue)
            };

            // The header setter only clears flags when unchecked. The header's checked state comes
            // from the same flag as the current-user level.
            var unifiedLog = SystemRight.CreateRight(
                PermissionsEditor.UnifiedLogAccessRight,
                SystemTreeConfigEditor.SaveUnifiedLogHeader,
                SystemTreeConfigEditor.GetUnifiedLogHeaderValue);
            clientFeaturesRight.Children.Add(unifiedLog);
            // The children are attached after the header is added to its parent. Both Children
            // collections belong to objects that are already referenced, so the order of these two
            // lines does not change the result.
            unifiedLog.Children.AddRange(unifiedLogContent);

            // The video wall group is omitted entirely when DisabledIcecreamOrCompactWidget is
            // true.
            if (!disabledFeaturesInfo.DisabledIcecreamOrCompactWidget)
            {
                // The levels are "only watch" and "watch and configure". Saving configure as true
                // also sets browsing, which mirrors the unified log pair.
                var videoWallContent = new List<SystemRight>
                {
                    SystemRight.CreateComboboxRight(
                        title: PermissionsEditor.OnlyWatch,
                        accessModeSetter: SystemTreeConfigEditor.SaveVideowallBrowsingValue,
                        accessModeGetter: SystemTreeConfigEditor.GetVideowallBrowsingValue),
                  
                    SystemRight.CreateComboboxRight(
                        title: PermissionsEditor.WatchAndConfigure,
                        accessModeSetter: SystemTreeConfigEditor.SaveVideowallConfigureValue,
                        accessModeGetter: SystemTreeConfigEditor.GetVideowallConfigureValue)
                };
                var videoWallHeader = SystemRight.CreateRight(
                    PermissionsEditor.UnifiedLogAccess,
                    SystemTreeConfigEditor.SaveVideowallHeader,
                    SystemTreeConfigEditor.GetVideowallHeaderValue);
                clientFeaturesRight.Children.Add(videoWallHeader);
                videoWallHeader.Children.AddRange(videoWallContent);
            }
            // The chat group is omitted entirely when DisabledMessengerFeatures is true.
            if (!disabledFeaturesInfo.DisabledMessengerFeatures)
            {
                // The levels are read-only and read-and-write. Enabling sending also enables
                // receiving.
                var chatContent = new List<SystemRight>
                {
                    SystemRight.CreateComboboxRight(
                        title: PermissionsEditor.OnlyReadingMessages,
                        accessModeSetter: SystemTreeConfigEditor.SaveChatBrowsingValue,
                        accessModeGetter: SystemTreeConfigEditor.GetChatBrowsingValue),

                    SystemRight.CreateComboboxRight(
                        title: PermissionsEditor.ReadAndWriteAccess,
                        accessModeSetter: SystemTreeConfigEditor.SaveChatSendingValue,
                        accessModeGetter: SystemTreeConfigEditor.GetChatSendingValue)
                };
                // The chat header reads the receive flag, and unchecking it clears both messenger
                // flags.
                var chatHeader = SystemRight.CreateRight(
                    PermissionsEditor.ChatAccess,
                    SystemTreeConfigEditor.SaveChatHeaderValue,
                    SystemTreeConfigEditor.GetChatHeaderValue);
                clientFeaturesRight.Children.Add(chatHeader);
                chatHeader.Children.AddRange(chatContent);
            }

            // Reports, archive marks and interactive search are always added, in this order.
            var reportAccess = SystemRight.CreateRight(
                PermissionsEditor.ReportAccess,
                SystemTreeConfigEditor.SaveReportsValue,
                SystemTreeConfigEditor.GetReportsValue);
            clientFeaturesRight.Children.Add(reportAccess);

            var archiveMarksAccess = SystemRight.CreateRight(
                PermissionsEditor.ArchMarksAccess,
                SystemTreeConfigEditor.SaveArchMarksValue,
                SystemTreeConfigEditor.GetArchMarksValue);
            clientFeaturesRight.Children.Add(archiveMarksAccess);

            var interactiveSearchAccess = SystemRight.CreateRight(
                PermissionsEditor.SearchAccess,
                SystemTreeConfigEditor.SaveInterSearchValue,
                SystemTreeConfigEditor.GetInterSearchValue);
            clientFeaturesRight.Children.Add(interactiveSearchAccess);

            // Plan access is added only when DisabledPlans is true.
            if (disabledFeaturesInfo.DisabledPlans)
            {
                var planAccess = SystemRight.CreateRight(
                    PermissionsEditor.PlanAccess,
                    SystemTreeConfigEditor.SavePlansValue,
                    SystemTreeConfigEditor.GetPlansValue);
                clientFeaturesRight.Children.Add(planAccess);
            }

            // Close client, archive export and expert mode are always added last, in this order.
            var canCloseRight = SystemRight.CreateRight(
                PermissionsEditor.CanCloseRight,
                SystemTreeConfigEditor.SaveCanCloseClientValue,
                SystemTreeConfigEditor.GetCanCloseClientValue);
            clientFeaturesRight.Children.Add(canCloseRight);

            var canUseExportRight = SystemRight.CreateRight(
                PermissionsEditor.CanUseArchiveExport,
                SystemTreeConfigEditor.SaveArchExportValue,
                SystemTreeConfigEditor.GetArchExportValue);
            clientFeaturesRight.Children.Add(canUseExportRight);

            var canAccessExpertModeRight = SystemRight.CreateRight(
                PermissionsEditor.CanAccessExpertMode,
                SystemTreeConfigEditor.SaveArchExpertModeValue,
                SystemTreeConfigEditor.GetArchExpertModeValue);
            clientFeaturesRight.Children.Add(canAccessExpertModeRight);
        }
    }
}
