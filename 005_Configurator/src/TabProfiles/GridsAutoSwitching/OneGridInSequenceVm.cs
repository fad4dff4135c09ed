/*
 * A view model for one step of a profile sequence. It holds a list of grid profiles to choose from
 * and the profile picked for this step. It raises events for the step's owner and does no work
 * itself. When the list's selection changes, ProfileTourItem runs SelectedItemChangedCommand,
 * which passes the pick on through ItemSecMapChanged. Clicks on the step's elements go through
 * ItemCommand and out through ItemCommandExecuted.
 */
using GUISDK;
using System;
using System.Collections.ObjectModel;
using GUISDK.Helpers;


namespace Configurator.TabProfiles.GridsAutoSwitching
{
  internal class OneGridInSequenceVm : BaseViewModel
  {
    #region Events
    /// <summary>
    /// Passes on the clicked action as it is; the subscriber decides what Edit, Delete or any other
    /// value means.
    /// </summary>
    public event Action<ContextMenuAction> ItemCommandExecuted;
    /// <summary>
    /// Sends the step itself along with the new profile, so a subscriber holding several steps can
    /// tell which one changed.
    /// </summary>
    public event Action<OneGridInSequenceVm, Profiles.GridProfileVm> ItemSecMapChanged;
    #endregion

    #region .ctor
    public OneGridInSequenceVm(ReadOnlyObservableCollection<Profiles.GridProfileVm> avaliableProfileGrids, Profiles.GridProfileVm selectedGridProfile)
    {
      SourceItems = avaliableProfileGrids;

      SelectedGridItem = selectedGridProfile;

      ItemCommand = new RelayCommandWithArgs<ContextMenuAction>(Execute);

      // The CanExecute guard means the change event is raised only while a profile is selected.
      SelectedItemChangedCommand = new Gardalor.GUI.RelayCommand(SelectedItemChanged, CanExecuteSelectedItem);
    }
    #endregion

    #region Commands
    /// <summary>
    /// Команда для кликов на элементах (точка, снимок)
    /// </summary>
    public System.Windows.Input.ICommand ItemCommand { get; }

    /// <summary>
    /// Команда для изменения характеристик из выпадающего списка
    /// </summary>
    public System.Windows.Input.ICommand SelectedItemChangedCommand { get; }
    #endregion

    #region Properties
    /// <summary>
    /// Инкапсулирует список доступных профилей на сетках
    /// </summary>
    public ReadOnlyObservableCollection<Profiles.GridProfileVm> SourceItems
    {
      get => NotifyPropertyGet(() => SourceItems);
      set => NotifyPropertySet(() => SourceItems, value);
    }

    /// <summary>
    /// Характеристика сетки
    /// </summary>
    public Profiles.GridProfileVm SelectedGridItem
    {
      get => NotifyPropertyGet(() => SelectedGridItem);
      set => NotifyPropertySet(() => SelectedGridItem, value);
    }
    #endregion

    #region Private methods
    void SelectedItemChanged(object o)
    {
      ItemSecMapChanged?.Invoke(this, SelectedGridItem);
    }

    /// <summary>
    /// A null selection, for example after the picked profile leaves SourceItems, blocks the
    /// command, so ItemSecMapChanged is never raised with null.
    /// </summary>
    private bool CanExecuteSelectedItem(object o)
    {
      return SelectedGridItem != null;
    }

    private void Execute(ContextMenuAction contextMenuAction)
    {
      ItemCommandExecuted?.Invoke(contextMenuAction);
    }
    #endregion
  }
}
