using GUISDK.Controls;
using Strings = Localization.Strings.Configurator.UserInteractiveService;

namespace Configurator.Common
{
    /// <summary>The user interaction of the configurator through its message boxes (over the active window).</summary>
    public class UserInteractiveService : IUserInteractiveService
    {
        public void ShowInfo(string message)
        {
            McMessageBox.ShowInfo(null, message);
        }

        public bool CanDeleteElement() { return Ask(Strings.DeleteElement); }
        public bool CanRemoveUser(string userName) { return Ask(string.Format(Strings.RemoveUser, userName)); }

        public bool CanRemoveUserGroup(string groupName, bool hasUsers, bool botIntegrationExists)
        {
            var text = string.Format(hasUsers ? Strings.RemoveUserGroupWithUsers : Strings.RemoveUserGroup, groupName);
            if (botIntegrationExists)
                text += "\n" + Strings.RemoveUserGroupBotUsers;
            return Ask(text);
        }

        public bool CanCloseWithoutSavingConfig() { return Ask(Strings.CloseWithoutSavingConfig); }
        public bool CanCloseAfterConfigApplyingIsDone() { return Ask(Strings.CloseAfterConfigApplyingIsDone); }
        public bool CanOpenServerSettingsWithoutSavingFullConfig() { return Ask(Strings.OpenServerSettingsWithoutSavingFullConfig); }
        public bool CanMakeServerMain(string newServerUrl) { return Ask(string.Format(Strings.MakeServerMain, newServerUrl)); }
        public bool CanDoOperationRequiringRestart() { return Ask(Strings.OperationRequiringRestart); }
        public bool CanUnblockServer() { return Ask(Strings.UnblockServer); }
        public bool CanDetachServerWhenDetachedServerUnavailable() { return Ask(Strings.DetachServerWhenDetachedServerUnavailable); }
        public bool CanDetachServerWithUnsavedState() { return Ask(Strings.DetachServerWithUnsavedState); }

        public bool CanDetachServerWithChannels(int mainCount, int reservedCount, int replicatedCount)
        {
            return Ask(string.Format(Strings.DetachServerWithChannels, mainCount, reservedCount, replicatedCount));
        }

        public bool CanDetachChannelFromServer() { return Ask(Strings.DetachChannelFromServer); }

        public bool CanDetachAllChannelsFromServers(int mainChannelsCount, int reservedChannelsCount)
        {
            return Ask(string.Format(Strings.DetachAllChannelsFromServers, mainChannelsCount, reservedChannelsCount));
        }

        public bool CanDetachAllReplicationChannelsFromServers(int replicationChannelsCount)
        {
            return Ask(string.Format(Strings.DetachAllReplicationChannelsFromServers, replicationChannelsCount));
        }

        public bool CanDistributeCamerasBetweenServersAutomatically() { return Ask(Strings.DistributeCamerasBetweenServersAutomatically); }
        public bool CanDistributeCamerasBetweenReservedServersAutomatically() { return Ask(Strings.DistributeCamerasBetweenReservedServersAutomatically); }
        public bool CanTurnOffSyncDeviceArchiveAndMc() { return Ask(Strings.TurnOffSyncDeviceArchiveAndMc); }
        public bool CanSaveWithSomeUnavaliablePortsForCamera() { return Ask(Strings.SaveWithSomeUnavaliablePortsForCamera); }

        private static bool Ask(string question)
        {
            return McMessageBox.ConfirmDlg(null, question);
        }
    }
}
