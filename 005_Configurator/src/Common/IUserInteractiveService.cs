namespace Configurator.Common
{
    /// <summary>What the configurator's screens tell the user and ask them to confirm; each Can... is true when the user agrees.</summary>
    public interface IUserInteractiveService
    {
        void ShowInfo(string message);

        bool CanDeleteElement();
        bool CanRemoveUser(string userName);
        bool CanRemoveUserGroup(string groupName, bool hasUsers, bool botIntegrationExists);
        bool CanCloseWithoutSavingConfig();
        bool CanCloseAfterConfigApplyingIsDone();
        bool CanOpenServerSettingsWithoutSavingFullConfig();
        bool CanMakeServerMain(string newServerUrl);
        bool CanDoOperationRequiringRestart();
        bool CanUnblockServer();
        bool CanDetachServerWhenDetachedServerUnavailable();
        bool CanDetachServerWithUnsavedState();
        bool CanDetachServerWithChannels(int mainCount, int reservedCount, int replicatedCount);
        bool CanDetachChannelFromServer();
        bool CanDetachAllChannelsFromServers(int mainChannelsCount, int reservedChannelsCount);
        bool CanDetachAllReplicationChannelsFromServers(int replicationChannelsCount);
        bool CanDistributeCamerasBetweenServersAutomatically();
        bool CanDistributeCamerasBetweenReservedServersAutomatically();
        bool CanTurnOffSyncDeviceArchiveAndMc();
        bool CanSaveWithSomeUnavaliablePortsForCamera();
    }
}
