/*
 * Provides static getter and setter pairs that the permissions tree uses to read and write
 * UserGroup properties. Most pairs read or write one property directly. The video wall, unified
 * log and chat groups each link two flags, so that a header and its two levels stay consistent:
 * saving the wider level as true also sets the narrower one, and unchecking the header clears
 * both. Each header getter reports the narrower flag.
 */
using Gardalor.Config;

namespace Configurator.TabPermissions.SystemTree
{
    /// <summary>
    /// All members are static and the class holds no state. Each call acts only on the UserGroup
    /// passed in.
    /// </summary>
    class SystemTreeConfigEditor
    {
        /// <summary>
        /// Every boolean setter takes the new value first and the group second, and every getter
        /// takes only the group. SystemTreeBuilder passes them in these shapes.
        /// </summary>
        internal static bool GetChangePassRight(UserGroup userGroup) => userGroup.CanChangePassword;
        internal static void SaveChangePassRight(bool value, UserGroup userGroup) => userGroup.CanChangePassword = value;

        internal static bool GetConfigRight(UserGroup userGroup) => userGroup.CanConfigure;
        internal static void SaveConfigRight(bool value, UserGroup userGroup) => userGroup.CanConfigure = value;

        internal static bool GetConfigureWorkplaceRight(UserGroup userGroup) => userGroup.CanConfigureWorkplace;
        internal static void SaveConfigureWorkplaceRight(bool value, UserGroup userGroup) => userGroup.CanConfigureWorkplace = value;

        internal static bool GetAccessNewCameraRight(UserGroup userGroup) => userGroup.CanAccessNewCamera;
        internal static void SaveAccessNewCameraRight(bool value, UserGroup userGroup) => userGroup.CanAccessNewCamera = value;

        internal static bool GetChangDataFromIntellectualPluginsRight(UserGroup userGroup) => userGroup.CanAccessEditingAnalystPluginsInClient;
        internal static void SaveChangDataFromIntellectualPluginsRight(bool value, UserGroup userGroup) => userGroup.CanAccessEditingAnalystPluginsInClient = value;

        internal static bool GetReceiveSoundRight(UserGroup userGroup) => userGroup.CanReceiveSound;
        internal static void SaveReceiveSoundRight(bool value, UserGroup userGroup) => userGroup.CanReceiveSound = value;

        internal static bool GetTransmitSoundRight(UserGroup userGroup) => userGroup.CanTransmitSound;
        internal static void SaveTransmitSoundRight(bool value, UserGroup userGroup) => userGroup.CanTransmitSound = value;

        /// <summary>
        /// In several pairs the method name differs from the property in its body, as here with
        /// CanChangeChannelMode. The property in the body is the one read and written.
        /// </summary>
        internal static bool GetChangeGuardModeRight(UserGroup userGroup) => userGroup.CanChangeChannelMode;
        internal static void SaveChangeGuardModeRight(bool value, UserGroup userGroup) => userGroup.CanChangeChannelMode = value;

        internal static bool GetControlPtzRight(UserGroup userGroup) => userGroup.CanPTZ;
        internal static void SaveControlPtzRight(bool value, UserGroup userGroup) => userGroup.CanPTZ = value;

        internal static bool GetChangeRecordModeRight(UserGroup userGroup) => userGroup.CanManageRec;
        internal static void SaveChangeRecordModeRight(bool value, UserGroup userGroup) => userGroup.CanManageRec = value;

        internal static bool GetMobilePushValue(UserGroup userGroup) => userGroup.CanReceiveMobilePush;
        internal static void SaveMobilePushValue(bool value, UserGroup userGroup) => userGroup.CanReceiveMobilePush = value;

        internal static bool GetMobileServerAccessValue(UserGroup userGroup) => userGroup.CanGetTranscodedVideoFromMobileServer;
        internal static void SaveMobileServerAccessValue(bool value, UserGroup userGroup) => userGroup.CanGetTranscodedVideoFromMobileServer = value;

        internal static bool GetReportsValue(UserGroup userGroup) => userGroup.CanAccessReports;
        internal static void SaveReportsValue(bool value, UserGroup userGroup) => userGroup.CanAccessReports = value;

        internal static bool GetArchMarksValue(UserGroup userGroup) => userGroup.CanAccessArchiveMarks;
        internal static void SaveArchMarksValue(bool value, UserGroup userGroup) => userGroup.CanAccessArchiveMarks = value;

        internal static bool GetCanCloseClientValue(UserGroup userGroup) => userGroup.CanShutdown;
        internal static void SaveCanCloseClientValue(bool value, UserGroup userGroup) => userGroup.CanShutdown = value;

        internal static bool GetInterSearchValue(UserGroup userGroup) => userGroup.CanAccessSearch;
        internal static void SaveInterSearchValue(bool value, UserGroup userGroup) => userGroup.CanAccessSearch = value;

        internal static bool GetPlansValue(UserGroup userGroup) => userGroup.CanAccessPlans;
        internal static void SavePlansValue(bool value, UserGroup userGroup) => userGroup.CanAccessPlans = value;

        internal static bool GetArchExportValue(UserGroup userGroup) => userGroup.CanUseArchiveExport;
        internal static void SaveArchExportValue(bool value, UserGroup userGroup) => userGroup.CanUseArchiveExport = value;

        internal static bool GetArchExpertModeValue(UserGroup userGroup) => userGroup.CanAccessExpertMode;
        internal static void SaveArchExpertModeValue(bool value, UserGroup userGroup) => userGroup.CanAccessExpertMode = value;

        internal static bool GetVideowallConfigureValue(UserGroup userGroup) => userGroup.CanConfigureVideowall;
        /// <summary>
        /// Enabling configure forces browsing on as well. Disabling configure leaves browsing
        /// untouched. For example, saving false with both flags true leaves browsing true and
        /// configure false.
        /// </summary>
        internal static void SaveVideowallConfigureValue(bool value, UserGroup userGroup)
        {
            if (value) userGroup.CanBrowsingVideowall = true;
            userGroup.CanConfigureVideowall = value;
        }

        internal static bool GetVideowallBrowsingValue(UserGroup userGroup) => userGroup.CanBrowsingVideowall;
        internal static void SaveVideowallBrowsingValue(bool value, UserGroup userGroup) => userGroup.CanBrowsingVideowall = value;

        /// <summary>
        /// The header reports the browsing flag. Since enabling configure also sets browsing
        /// through this class, a header whose group was granted configure here reads as on.
        /// </summary>
        internal static bool GetVideowallHeaderValue(UserGroup userGroup) => userGroup.CanBrowsingVideowall;
        /// <summary>
        /// Only unchecking has an effect: both video wall flags are cleared. Saving true changes
        /// nothing, so checking the header grants no level until a child is chosen.
        /// </summary>
        internal static void SaveVideowallHeader(bool value, UserGroup userGroup)
        {
            if (!value)
            {
                userGroup.CanBrowsingVideowall = false;
                userGroup.CanConfigureVideowall = false;
            }
        }

        internal static bool GetUnifiedLogHeaderValue(UserGroup userGroup) => userGroup.CanAccessUnifiedLog;
        /// <summary>
        /// This follows the video wall header: false clears both unified log flags, and true is a
        /// no-op.
        /// </summary>
        internal static void SaveUnifiedLogHeader(bool value, UserGroup userGroup)
        {
            if (!value)
            {
                userGroup.CanAccessUnifiedLog = false;
                userGroup.CanAccessToAllUsersInUnifiedLog = false;
            }
        }
        /// <summary>
        /// The current-user level reads and writes CanAccessUnifiedLog, the same flag the header
        /// reports. Turning this level off therefore also makes the header read as off.
        /// </summary>
        internal static bool GetUnifiedLogRightValue(UserGroup userGroup) => userGroup.CanAccessUnifiedLog;
        internal static void SaveUnifiedLogRight(bool value, UserGroup userGroup) => userGroup.CanAccessUnifiedLog = value;

        internal static bool GetAllUsersInUnifiedLogRightValue(UserGroup userGroup) => userGroup.CanAccessToAllUsersInUnifiedLog;
        /// <summary>
        /// Saving true sets CanAccessUnifiedLog and then the all-users flag, so both end up true.
        /// Saving false clears only the all-users flag and keeps current-user access.
        /// </summary>
        internal static void SaveAllUsersInUnifiedLogRight(bool value, UserGroup userGroup)
        {
            if (value) userGroup.CanAccessUnifiedLog = true;
            userGroup.CanAccessToAllUsersInUnifiedLog = value;
        }

        internal static bool GetChatHeaderValue(UserGroup userGroup) => userGroup.MessengerCanReceiveMessages;
        /// <summary>
        /// Unchecking the chat header clears both receive and send. Checking it does nothing.
        /// </summary>
        internal static void SaveChatHeaderValue(bool value, UserGroup userGroup)
        {
            if (!value)
            {
                userGroup.MessengerCanReceiveMessages = false;
                userGroup.MessengerCanSendMessages = false;
            }
        }

        internal static bool GetChatBrowsingValue(UserGroup userGroup) => userGroup.MessengerCanReceiveMessages;
        internal static void SaveChatBrowsingValue(bool value, UserGroup userGroup) => userGroup.MessengerCanReceiveMessages = value;

        internal static bool GetChatSendingValue(UserGroup userGroup) => userGroup.MessengerCanSendMessages;
        /// <summary>
        /// Sending implies receiving. Saving true sets both flags, and saving false clears only
        /// sending.
        /// </summary>
        internal static void SaveChatSendingValue(bool value, UserGroup userGroup)
        {
            if (value) userGroup.MessengerCanReceiveMessages = true;
            userGroup.MessengerCanSendMessages = value;
        }

        /// <summary>
        /// One PtzPriority value backs every priority-level child. Each child reads the same value,
        /// and saving from any child overwrites it for the whole group.
        /// </summary>
        internal static PtzPriorityLevel GetControlPtzPriority(UserGroup userGroup) => userGroup.PtzPriority;
        internal static void SaveControlPtzPriority(PtzPriorityLevel value, UserGroup userGroup) => userGroup.PtzPriority = value;
    }
}
