/*
 * Editable variant of the plans tree builder that can also report which plans are checked.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using GUISDK;

namespace Configurator.TabPermissions.Plans
{
    internal class EditablePlansTreeBuilder : PlansTreeBuilder
    {
        public EditablePlansTreeBuilder(ExtendedTree tree, CommonConfig config) : base(tree, config, false)
        {
        }
        
        public List<Guid> GetCheckedPlansIds()
        {
            var checkedPlans = new List<Guid>();
            // When plans exist, BuildTree in editable mode places the "all plans" item as the
            // root's first child.
            var rootNode = (EditablePlanPermissionsTreeViewModel) Root.Children[0];
            var checkedLeafs = rootNode.GetCheckedLeafs();
            foreach (var checkedLeaf in checkedLeafs)
            {
                var viewModel = checkedLeaf as EditablePlanPermissionsTreeViewModel;
                // The "all plans" item carries Guid.Empty, so this filter keeps only real plan
                // ids.
                if (viewModel == null || viewModel.PlanId == Guid.Empty)
                    continue;
                checkedPlans.Add(viewModel.PlanId);
            }
            return checkedPlans;
        }
    }
}
