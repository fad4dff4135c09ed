using System.Collections.Generic;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabPermissions.Masters;
using Xunit;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The permissions screen's dialog that sets a user's new password.</summary>
    public class PasswordChangeTests
    {
        private class Messages : IUserInteractiveService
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
        }

        [Fact]
        public void The_new_password_is_handed_on_only_when_both_entries_agree()
        {
            var messages = new Messages();
            var dialog = new ChangeUserPasswordVm(messages, new PasswordValidator(), "operator");
            var passwords = new List<string>();
            var closed = new List<bool>();
            dialog.NewPasswordNoHash += passwords.Add;
            dialog.CloseRequested += closed.Add;

            dialog.UserPasswordNoHash = "s3cret";
            dialog.UserPasswordConfirmNoHash = "s3cre7";
            dialog.OkCommand.Execute(null);
            Assert.Empty(passwords);
            Assert.Empty(closed);
            Assert.Single(messages.Shown);

            dialog.UserPasswordConfirmNoHash = "s3cret";
            dialog.OkCommand.Execute(null);
            Assert.Equal(new[] { "s3cret" }, passwords);
            Assert.Equal(new[] { true }, closed);
        }
    }
}
