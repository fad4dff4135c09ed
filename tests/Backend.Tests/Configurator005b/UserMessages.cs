using System.Collections.Generic;
using Configurator.Common;

namespace Backend.Tests.Configurator005b
{
    /// <summary>
    /// The user's side of the configurator's questions: every question is answered yes, the messages shown are kept; the
    /// wait dialog shows nothing.
    /// </summary>
    internal class UserMessages : IUserInteractiveService, IWaitDialog
    {
        public readonly List<string> Shown = new List<string>();
        public void ShowInfo(string message) { Shown.Add(message); }
        public bool CanDeleteElement() => true;
        public bool CanRemoveUser(string userName) => true;
        public bool CanRemoveUserGroup(string groupName, bool hasUsers, bool botIntegrationExists) => true;
        public bool CanCloseWithoutSavingConfig() => true;
        public bool CanCloseAfterConfigApplyingIsDone() => true;
        public bool CanOpenServerSettingsWithoutSavingFullConfig() => true;
        public bool CanMakeServerMain(string newServerUrl) => true;
        public bool CanDoOperationRequiringRestart() => true;
        public bool CanUnblockServer() => true;
        public bool CanDetachServerWhenDetachedServerUnavailable() => true;
        public bool CanDetachServerWithUnsavedState() => true;
        public bool CanDetachServerWithChannels(int mainCount, int reservedCount, int replicatedCount) => true;
        public bool CanDetachChannelFromServer() => true;
        public bool CanDetachAllChannelsFromServers(int mainChannelsCount, int reservedChannelsCount) => true;
        public bool CanDetachAllReplicationChannelsFromServers(int replicationChannelsCount) => true;
        public bool CanDistributeCamerasBetweenServersAutomatically() => true;
        public bool CanDistributeCamerasBetweenReservedServersAutomatically() => true;
        public bool CanTurnOffSyncDeviceArchiveAndMc() => true;
        public bool CanSaveWithSomeUnavaliablePortsForCamera() => true;

        public void Show(bool topmost = false) { }
        public void ShowAndRun(int stepsCount, string message, bool canCancel = false, string details = "") { }
        public void PrepareForLongOperations(int stepsCount, string message) { }
        public void StartLongOperation(string message) { }
        public void Hide() { }
        public void ReShow() { }
        public void Close() { }
    }
}
