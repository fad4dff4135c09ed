using System;
using System.Linq;
using Configurator.TabPermissions;
using Configurator.TabPermissions.Cameras;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005perm
{
    /// <summary>The group editor's tree of rights to the objects and cameras (what the permissions tree builder fills).</summary>
    public class ChannelsPermissionsTreeTests
    {
        private static EditablePermissionsForChannelsTreeViewModel Node(TreeParent parent, object content, bool isObject, bool rt, bool archive)
        {
            var node = new EditablePermissionsForChannelsTreeViewModel(content, isObject, false, parent == null, false);
            parent?.Node.Children.Add(node);
            // As the builder does: the group's rights are stored without going up or down.
            node.DisableSetIsChecked = true;
            node.IsRealTimeChecked = rt;
            node.IsArchiveTimeChecked = archive;
            node.DisableSetIsChecked = false;
            return node;
        }

        private class TreeParent
        {
            public EditablePermissionsForChannelsTreeViewModel Node;
        }

        [Fact]
        public void A_right_goes_down_to_the_cameras_and_comes_up_as_all_none_or_some()
        {
            var office = new SecObject { Id = Guid.NewGuid(), Name = "Office" };
            var hall = new SecChannel { Id = Guid.NewGuid(), Name = "Hall" };
            var door = new SecChannel { Id = Guid.NewGuid(), Name = "Door" };
            var yard = new SecChannel { Id = Guid.NewGuid(), Name = "Yard" };

            var root = Node(null, new SecObject { Id = Guid.NewGuid() }, true, false, false);
            var officeNode = Node(new TreeParent { Node = root }, office, true, false, false);
            var hallNode = Node(new TreeParent { Node = officeNode }, hall, false, true, true);
            var doorNode = Node(new TreeParent { Node = officeNode }, door, false, true, false);
            var yardNode = Node(new TreeParent { Node = root }, yard, false, false, false);
            root.UpdateParentState();

            Assert.Equal(office.Id, officeNode.Id);
            Assert.Equal("Door", doorNode.Name);
            Assert.True(officeNode.IsRealTimeChecked);
            Assert.Null(officeNode.IsArchiveTimeChecked);
            Assert.Null(root.IsRealTimeChecked);
            Assert.Equal(new[] { hall.Id, door.Id }, root.GetRealTimeLeafs().Select(l => l.Id));
            Assert.Equal(new[] { hall.Id }, root.GetArchiveLeafs().Select(l => l.Id));

            // Checking an object gives the right to all its cameras, and its parents follow.
            officeNode.IsArchiveTimeChecked = true;
            Assert.True(doorNode.IsArchiveTimeChecked);
            Assert.Null(root.IsArchiveTimeChecked);
            yardNode.IsArchiveTimeChecked = true;
            Assert.True(root.IsArchiveTimeChecked);

            // An undetermined row (the check box gives null) unchecks all under it; checking the top row checks the tree.
            Assert.Null(root.IsRealTimeChecked);
            root.IsRealTimeChecked = null;
            Assert.Empty(root.GetRealTimeLeafs());
            root.IsRealTimeChecked = true;
            Assert.True(yardNode.IsRealTimeChecked == true && doorNode.IsRealTimeChecked == true);
            root.IsRealTimeChecked = false;
            Assert.False(officeNode.IsRealTimeChecked);
            Assert.Equal(3, root.GetArchiveLeafs().Count);
        }

        [Fact]
        public void With_one_permission_live_and_archive_change_together()
        {
            var root = Node(null, new SecObject { Id = Guid.NewGuid() }, true, false, false);
            var hall = Node(new TreeParent { Node = root }, new SecChannel { Id = Guid.NewGuid() }, false, true, false);
            var door = Node(new TreeParent { Node = root }, new SecChannel { Id = Guid.NewGuid() }, false, false, false);
            root.UpdateParentState();

            foreach (var node in new[] { root, hall, door })
                node.ChangeCheckBoxOnePermissionValue(true);
            // The archive right takes the live one's state.
            Assert.True(hall.IsArchiveTimeChecked);
            Assert.Null(root.IsArchiveTimeChecked);

            door.IsRealTimeChecked = true;
            Assert.True(door.IsArchiveTimeChecked);
            Assert.True(root.IsRealTimeChecked);
            Assert.True(root.IsArchiveTimeChecked);
            hall.IsArchiveTimeChecked = false;
            Assert.False(hall.IsRealTimeChecked);

            // Two rights again: they change apart.
            foreach (var node in new[] { root, hall, door })
                node.ChangeCheckBoxOnePermissionValue(false);
            door.IsArchiveTimeChecked = false;
            Assert.True(door.IsRealTimeChecked);
            root.UpdateCheckBoxes(true);
            Assert.True(door.IsOnePermission);
        }

        [Fact]
        public void A_group_whose_camera_flags_match_no_choice_still_opens_with_none_chosen()
        {
            // Add and remove without modify is none of the five choices.
            var group = new UserGroup { Id = Guid.NewGuid(), CanConfigureChannels = true, CanAddCameras = true, CanRemoveChannels = true };

            var stage = new EditableConfiguringCamerasTreeVm(new CommonConfig(), group, new DisabledFeaturesInfo());

            Assert.Equal(5, stage.ChannelsConfigureRights.Count);
            Assert.Null(stage.SelectedChannelsConfigureRight);
        }
    }
}
