using System;
using System.Linq;
using Configurator.TabPermissions;
using Configurator.TabPermissions.SystemTree;
using Gardalor.Config;
using Xunit;
using Strings = Localization.Strings.Configurator.PermissionsEditor;

namespace Backend.Tests.Configurator005perm
{
    /// <summary>The editor of every group's access to one system right, which the read-only rights tree opens.</summary>
    public class SystemRightOfAllGroupsTests
    {
        [Fact]
        public void The_right_is_written_to_every_group_as_checked_in_the_list()
        {
            var operators = new UserGroup { Id = Guid.NewGuid(), Name = "Operators", CanReceiveSound = true };
            var admins = new UserGroup { Id = Guid.NewGuid(), Name = "Admins", CanConfigure = true, FullConfigAccess = true };
            var config = new CommonConfig();
            config.UserGroups.Add(operators);
            config.UserGroups.Add(admins);
            var features = new DisabledFeaturesInfo();
            var right = SystemTreeBuilder.CreateSystemTree(features, admins)
                .SelectMany(r => new[] { r }.Concat(r.Children)).First(r => r.Name == Strings.CanReceiveSound);

            var editor = new SystemPermissionsEditorVm(config, right, operators.Id, features, "title");

            // A header for all groups, then the groups by name with their rights.
            var rows = editor.GroupsList.Skip(1).ToList();
            Assert.True(editor.GroupsList[0].IsHeader);
            Assert.Equal(new[] { "Admins", "Operators" }, rows.Select(r => r.TextDescription));
            Assert.Equal(new bool?[] { false, true }, rows.Select(r => r.IsChecked));
            Assert.True(rows[1].IsCurrent);

            rows[0].IsChecked = true;
            rows[1].IsChecked = false;
            editor.OkCommand.Execute(null);
            Assert.True(admins.CanReceiveSound);
            Assert.False(operators.CanReceiveSound);
        }
    }
}
