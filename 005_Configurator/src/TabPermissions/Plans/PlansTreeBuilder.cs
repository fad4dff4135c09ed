/*
 * Fills an ExtendedTree with the plan hierarchy for one user group and marks each plan checked
 * unless the group forbids it. The tree starts from the children of the first configured plan and
 * recurses through each plan's child ids. In read-only mode those plans sit directly under the
 * root as read-only items. Otherwise they hang under an "all plans" item that has an empty id. A
 * color flag alternates from one item to the next in visiting order.
 */
using System;
using System.Linq;
using Gardalor.Config;
using GUISDK;

namespace Configurator.TabPermissions.Plans
{
    internal class PlansTreeBuilder
    {
        private readonly CommonConfig _config;
        private readonly bool _isReadOnly;
        private readonly ExtendedTree _tree;
        private UserGroup _currentGroup;
        /// <summary>
        /// Toggles after every added item across the whole depth-first walk and is never reset, so
        /// it carries over between BuildTree calls.
        /// </summary>
        private bool _isAltColor;

        public PlansTreeBuilder(ExtendedTree tree, CommonConfig config, bool isReadOnly)
        {
            _tree = tree;
            _config = config;
            _isReadOnly = isReadOnly;
        }

        public TreeViewModel Root
        {
            get { return _tree.GetRoot(); }
        }

        public void BuildTree(Guid currentGroupId)
        {
            // The root collection is recreated even when no plans exist, which leaves an empty
            // tree.
            _tree.ReCreateRootCollection();

            if (!_config.PlansExist())
                return;

            _currentGroup = _config.GetGroupById(currentGroupId);
            var firstPlan = _config.Plans.First();
            
            if (_isReadOnly)
                AddPlanChildrenToTree(firstPlan, Root);
            
            else
            {
                var allPlansTreeItem = new EditablePlanPermissionsTreeViewModel(Localization.Strings.Configurator.PermissionsEditor.AllPlans, Guid.Empty, true, false);
                Root.Children.Add(allPlansTreeItem);
                AddPlanChildrenToTree(firstPlan, allPlansTreeItem);
            }

            Root.SetExpandRecursiveFromParent(true);
        }

        private void AddPlanChildrenToTree(Plan rootPlan, TreeViewModel planTreeItem)
        {
            // Children are added in the order of the plan's child id list, and each subtree is
            // finished before the next sibling.
            foreach (var childId in rootPlan.Children)
            {
                var child = _config.GetPlanById(childId);
                TreeViewModel childPlanTreeItem;
                if (_isReadOnly)
                    childPlanTreeItem = new ReadOnlyPlanPermissionsTreeViewModel(child.Name, _isAltColor);
                else childPlanTreeItem = new EditablePlanPermissionsTreeViewModel(child.Name, child.Id, false, _isAltColor);
                _isAltColor = !_isAltColor;
                planTreeItem.Children.Add(childPlanTreeItem);

                var checkablePlan = (CheckableTreeViewModel) childPlanTreeItem;
                checkablePlan.IsChecked = !_currentGroup.ForbiddenPlans.Contains(childId);
                   
                if (child.ChildrenCount > 0)
                    AddPlanChildrenToTree(child, childPlanTreeItem);
            }
        }
    }
}
