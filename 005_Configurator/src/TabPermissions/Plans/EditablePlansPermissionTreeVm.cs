/*
 * Plans permissions stage for one user group. Its tree is built and read by an
 * EditablePlansTreeBuilder that the view attaches after construction. Reinitialize rebuilds the
 * tree for the group, and SaveChanges stores the checked plans as the group's allowed plans.
 */
using System;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization.Strings;

namespace Configurator.TabPermissions.Plans
{
    internal class EditablePlansPermissionTreeVm : BaseViewModel, IStage
    {
        private readonly Guid _currentGroupId;

        public EditablePlansPermissionTreeVm(CommonConfig config, Guid currentGroupId)
        {
            _currentGroupId = currentGroupId;
            Config = config;
            Name = Localization.Strings.Configurator.PermissionsEditor.PlansStageName;
        }

        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            private set { NotifyPropertySet(() => Name, value); }
        }

        public bool PlansExist { get { return Config.PlansExist(); } }

        public CommonConfig Config { get; private set; }

        public EditablePlansTreeBuilder EditablePlansTreeBuilder { get; set; }


        public void Reinitialize()
        {
            // Until a builder has been attached, rebuilding does nothing.
            EditablePlansTreeBuilder?.BuildTree(_currentGroupId);
        }

        public void SaveChanges()
        {
            // Without a builder nothing is saved, and the group's plan permissions stay as they
            // were.
            if (EditablePlansTreeBuilder == null)
                return;
            var group = Config.GetGroupById(_currentGroupId);
            // Every plan is forbidden first and then only the checked plans are allowed again, so
            // unchecked plans end up forbidden.
            foreach (var plan in Config.Plans)
                group.ForbidPlan(plan.Id);

            foreach (var planId in EditablePlansTreeBuilder.GetCheckedPlansIds())
                group.AllowPlan(planId);
        }
    }
}
