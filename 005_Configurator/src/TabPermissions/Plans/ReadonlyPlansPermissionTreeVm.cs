/*
 * Holds the config and an optional PlansTreeBuilder; ReBuildTree rebuilds the tree for the given
 * group only after a builder has been set.
 */
using System;
using Gardalor.Config;

namespace Configurator.TabPermissions.Plans
{
    internal class ReadonlyPlansPermissionTreeVm
    {
        public ReadonlyPlansPermissionTreeVm(CommonConfig config)
        {
            Config = config;
        }

        public bool PlansExist { get { return Config.PlansExist(); } }

        public CommonConfig Config { get; private set; }

        public PlansTreeBuilder PlansTreeBuilder { get; set; }

        public void ReBuildTree(Guid currentGroupId)
        {
            PlansTreeBuilder?.BuildTree(currentGroupId);
        }
    }
}
