using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>Finds the configuration's plans by their id or their image's id (the plans editors, the apply, the main menu).</summary>
    internal static class PlansCommonProcessor
    {
        /// <summary>The index of the plan in the list; -1 when none has the id.</summary>
        public static int GetPlansIndexById(Guid planId, List<Plan> plans)
        {
            return plans.FindIndex(plan => plan.Id == planId);
        }

        /// <summary>The index of the plan whose image has the id; -1 when none.</summary>
        public static int GetPlansIndexByImageId(Guid imageId, List<Plan> plans)
        {
            return plans.FindIndex(plan => plan.ImageId == imageId);
        }

        /// <summary>The plan of the id; null when none.</summary>
        public static Plan GetPlanById(Guid planId, List<Plan> plans)
        {
            return plans.Find(plan => plan.Id == planId);
        }
    }
}
