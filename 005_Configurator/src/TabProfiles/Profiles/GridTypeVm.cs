/*
 * Wraps one GridTypes value in a bindable view model and signals around each change. On every
 * assignment, GridTypeChanging fires before the value is stored and GridTypeChanged fires after
 * it, so listeners can react to both the old and the new value.
 */
using System;
using System.Runtime.CompilerServices;
using GUISDK.Helpers;
using Gardalor.Config;

namespace Configurator.TabProfiles.Profiles
{
    internal class GridTypeVm : BaseViewModel
    {
        public GridTypeVm(GridTypes gridType)
        {
            GridType = gridType;
        }

        public GridTypes GridType
        {
            get { return NotifyPropertyGet(() => GridType); }
            set
            {
                GridTypeChanging?.Invoke();
                NotifyPropertySet(() => GridType, value);
                GridTypeChanged?.Invoke();
            }
        }
        public event Action GridTypeChanged;
        public event Action GridTypeChanging;
    }
}
