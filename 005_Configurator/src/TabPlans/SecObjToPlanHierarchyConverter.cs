/*
 * Mirrors a tree of security objects as a tree of plans in the config, creating one plan for each
 * named sub-object that its parent plan does not yet list as a child. The recursion walks the tree
 * depth-first. Each new plan is returned through generatedPlans, so callers get only the plans
 * added by this call.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;

namespace Configurator.TabPlans
{
    static class SecObjToPlanHierarchyConverter
    {
        public static void AddSecObjHierarchyToConfig(CommonConfig config, ISecObjectDescription secObject,
            out IList<Plan> generatedPlans)
        {
            generatedPlans = new List<Plan>();
            BuildHierarchyOnSecObj(config, secObject, generatedPlans);
        }

        static void BuildHierarchyOnSecObj(CommonConfig config, ISecObjectDescription secObject,
            IList<Plan> generatedPlans)
        {
            var secObjConfig = config.ChannelsConfig;
            foreach (var subObject in secObject.ChildObject)
            {
                // A sub-object without a name is skipped together with its whole subtree.
                if (subObject.Name == null) continue;

                // The root object maps to plan index 0. Any other object maps to the plan whose id
                // equals its own, and the recursion reaches an object only after its plan was
                // created or found already listed.
                var secObjId = secObject.Id == secObjConfig.RootSecObject.Id
                    ? 0
                    : PlansCommonProcessor.GetPlansIndexById(secObject.Id, config.Plans);

                // Checking the parent's Children keeps repeated runs from adding a second plan for
                // the same sub-object.
                if (!config.Plans[secObjId].Children.Contains(subObject.Id))
                {
                    var newPlan = CreatePlanAndAddToConfig(subObject.Name, subObject.Id, secObjId, config);
                    generatedPlans.Add(newPlan);
                }

                // Recursion descends into every named sub-object, including ones whose plan
                // already existed.
                BuildHierarchyOnSecObj(config, subObject, generatedPlans);
            }
        }

        static Plan CreatePlanAndAddToConfig(string planName, System.Guid planId, int parentPlanNum, CommonConfig config)
        {
            // AddPlan appends to config.Plans, so Last() is the new plan. Its name may be
            // truncated or numbered to stay unique, and its Id is then set to the sub-object's id.
            PlansConfigProcessor.AddPlan(planName, config);
            var plan = config.Plans.Last();
            plan.Id = planId;
            plan.Parent = config.Plans[parentPlanNum].Id;
            config.Plans[parentPlanNum].Children.Add(plan.Id);
            return plan;
        }
    }
}
