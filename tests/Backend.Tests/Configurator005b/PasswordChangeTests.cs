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
        [Fact]
        public void The_new_password_is_handed_on_only_when_both_entries_agree()
        {
            var messages = new UserMessages();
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
