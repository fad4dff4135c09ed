using System;
using Gardalor.Config;

namespace Configurator.TabPlans
{
    /// <summary>
    /// The plans editor that holds a PlansImageEditor, as the image editor calls back into it: this editor
    /// (TabPlans/PlansEditor) and the older one (Plans/PlansEditor).
    /// </summary>
    public interface IPlansImageEditorHost
    {
        void ClearPlan_New(Guid id);

        void LoadPlan(int num, bool reloadingSamePlan = false, bool undoOrRedo = false);

        void SavePlan_New();

        bool IsAllowedThisChannel(SecChannel secChannel, User curUser);
    }
}
