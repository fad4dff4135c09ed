/*
 * One row of the profile list. It wraps either a grid profile or a sequence as
 * NamedEditableItemVm, together with its context menu and an IsEnabled flag set by the selector's
 * filter.
 */
using GUISDK.Helpers;

namespace Configurator.TabProfiles
{
  internal class ProfileItemVm : BaseViewModel
  {
    public ProfileItemVm(NamedEditableItemVm itemContentVm)
    {
      ItemContentVm = itemContentVm;
    }

    public NamedEditableItemVm ItemContentVm
    {
      get => NotifyPropertyGet(() => ItemContentVm);
      set => NotifyPropertySet(() => ItemContentVm, value);
    }

    public bool IsEnabled
    {
      get => NotifyPropertyGet(() => IsEnabled);
      set => NotifyPropertySet(() => IsEnabled, value);
    }

    public ProfileItemContextMenuVm ProfileItemContextMenuVm
    {
      get => NotifyPropertyGet(() => ProfileItemContextMenuVm);
      set => NotifyPropertySet(() => ProfileItemContextMenuVm, value);
    }

    /// <summary>
    /// Only turns edit mode on; nothing in this class turns it off.
    /// </summary>
    public void Edit()
    {
      ItemContentVm.IsInEditMode = true;
    }
  }
}
