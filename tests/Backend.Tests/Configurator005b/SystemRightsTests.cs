using System.Collections.Generic;
using System.Linq;
using Configurator.TabPermissions.SystemTree;
using Gardalor.Config;
using Xunit;
using Strings = Localization.Strings.Configurator.PermissionsEditor;

namespace Backend.Tests.Configurator005b
{
    /// <summary>The tree of a user group's system rights that the permissions screen shows and edits.</summary>
    public class SystemRightsTests
    {
        private static IEnumerable<SystemRight> All(IEnumerable<SystemRight> rights) =>
            rights.SelectMany(r => new[] { r }.Concat(All(r.Children)));

        private static SystemRight Find(List<SystemRight> tree, string name) => All(tree).Single(r => r.Name == name);

        [Fact]
        public void Checking_a_right_in_the_tree_sets_the_groups_flag_and_its_levels_imply_each_other()
        {
            var group = new UserGroup { CanConfigure = true, FullConfigAccess = true };
            var tree = SystemTreeBuilder.CreateSystemTree(new DisabledFeaturesInfo(), group);

            Find(tree, Strings.CanReceiveSound).SaveRightAction(true, group);
            Assert.True(group.CanReceiveSound);
            Assert.True(Find(tree, Strings.CanReceiveSound).GetRightValue(group));

            // All users in the unified log implies the log itself; unchecking the header clears both levels.
            var allUsers = Find(tree, Strings.AllUsersInUnifiedLog);
            Assert.True(allUsers.IsCombobox);
            allUsers.SaveRightAction(true, group);
            Assert.True(group.CanAccessUnifiedLog && group.CanAccessToAllUsersInUnifiedLog);
            var header = Find(tree, Strings.UnifiedLogAccessRight);
            Assert.True(header.GetRightValue(group));
            header.SaveRightAction(false, group);
            Assert.False(group.CanAccessUnifiedLog || group.CanAccessToAllUsersInUnifiedLog);

            // Headers change nothing.
            var before = group.CanReceiveSound;
            Find(tree, Strings.CameraAccessHeader).SaveRightAction(false, group);
            Assert.Equal(before, group.CanReceiveSound);
        }

        [Fact]
        public void The_licences_features_and_a_junior_admin_leave_rights_out_of_the_tree()
        {
            var junior = new UserGroup { CanConfigure = true, FullConfigAccess = false };
            var features = new DisabledFeaturesInfo { MessengerFeaturesDisabled = true };
            var names = All(SystemTreeBuilder.CreateSystemTree(features, junior)).Select(r => r.Name).ToList();

            Assert.DoesNotContain(Strings.ChatAccess, names);
            Assert.DoesNotContain(Strings.CanAccessNewCamera, names);
            Assert.Contains(Strings.UnifiedLogAccessRight, names);

            features = new DisabledFeaturesInfo { WorkModeDisabled = true };
            names = All(SystemTreeBuilder.CreateSystemTree(features, junior)).Select(r => r.Name).ToList();
            Assert.Contains(Strings.ChatAccess, names);
            Assert.Contains(Strings.CanAccessNewCamera, names);
            Assert.Contains(Strings.CanConfigRight, names);
        }
    }
}
