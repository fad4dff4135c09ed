using System;
using Configurator.MainMenu;
using Configurator.TabApplying;
using Configurator.TabAutomation;
using Configurator.TabCameras;
using Configurator.TabPermissions;
using Configurator.TabPlans;
using Configurator.TabProfiles;
using Configurator.TabServers;

namespace Configurator.Common
{
    /// <summary>Makes the view models of the editor's tabs for the connected config.</summary>
    internal interface IViewModelsFactory
    {
        IServersViewModelsFactory ServersViewModelsFactory { get; }

        IPermissionsViewModelsFactory PermissionsViewModelsFactory { get; }

        ICamerasViewModelsFactory CamerasViewModelsFactory { get; }

        ApplyingConfigVm CreateApplyingConfigVm();

        AutomationVm CreateAutomationVm(Action finishLoading, IDeviceInfoProvider deviceInfoProvider);

        ProfileGridToursEditorVm CreateProfileGridToursEditorVm(Action finishLoading);

        PlansEditorVm CreatePlansEditorVm(Action finishLoading);

        ChannelsConfigEditorVm CreateChannelsConfigEditorVm(IDeviceInfoProvider deviceInfoProvider, CommonConfigEditorVm commonConfigEditorVm, Action finishLoading);

        PermissionsEditorVm CreatePermissionsEditorVm(Action finishLoading);

        ServersConfigEditorVm CreateServersConfigEditorVm(Action finishLoading);
    }
}
