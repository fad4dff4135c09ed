/*
 * Builds the list of grid profiles and profile sequences from the configuration, with one
 * ProfileItemVm per grid profile followed by one per sequence. Grid profile items are copied into
 * _avaliableProfileGrids as Items changes, and every sequence gets the same read-only view of that
 * list to choose steps from. Each item's context menu sends Edit or Delete back here, and both act
 * on SelectedItem. The two enable flags re-run StartFilterBySearchText, which sets each item's
 * IsEnabled and selects the first enabled item again. Grid profiles must be loaded before
 * sequences, because sequences look up their maps in the available list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabProfiles.GridsAutoSwitching;
using Configurator.TabProfiles.Profiles;
using GUISDK;
using GUISDK.Helpers;

namespace Configurator.TabProfiles
{
  /// <summary>
  /// Список профилей сеток и последовательностей профилей
  /// </summary>
  internal class ProfileItemSelectorVm : BaseViewModel
  {
    #region Fields
    readonly ProfilesProvider _profilesProvider;
    /// <summary>
    /// Changed only by NotifyAboutItemsCollectionChanged, so it always holds the grid profiles that
    /// are currently in Items.
    /// </summary>
    readonly ObservableCollection<GridProfileVm> _avaliableProfileGrids;
    /// <summary>
    /// The same wrapper instance goes to every GridsSequenceVm, so grid profiles added or removed
    /// later show up in all sequences.
    /// </summary>
    readonly ReadOnlyObservableCollection<GridProfileVm> _avaliableProfileGridsReadOnly;
    readonly IUserInteractiveService _userInteractiveService;
    #endregion

    #region Events
    /// <summary>
    /// Raised at the start of filtering, before any IsEnabled value or the selection changes.
    /// </summary>
    public event Action FilterApplied;
    #endregion

    #region .ctor
    public ProfileItemSelectorVm(ProfilesProvider profilesProvider, IUserInteractiveService userInteractiveService)
    {
      _profilesProvider = profilesProvider;
      _userInteractiveService = userInteractiveService;

      _avaliableProfileGrids = new ObservableCollection<GridProfileVm>();
      _avaliableProfileGridsReadOnly = new ReadOnlyObservableCollection<GridProfileVm>(_avaliableProfileGrids);

      CreateProfileGridCommand = new Gardalor.GUI.RelayCommand(CreateProfileGrid);
      CreateProfileTourCommand = new Gardalor.GUI.RelayCommand(CreateProfileTour);

      Items = new ObservableCollection<ProfileItemVm>();
      // This subscription must come before the loops. Without it the grid profiles added below
      // would not reach _avaliableProfileGrids, and the sequence lookup at the next loop would
      // find nothing.
      Items.CollectionChanged += NotifyAboutItemsCollectionChanged;

      foreach (var secMap in profilesProvider.GetSecMaps())
      {
        var profileItemVm = new ProfileItemVm(new GridProfileVm(secMap, profilesProvider)) { ProfileItemContextMenuVm = new ProfileItemContextMenuVm() };
        profileItemVm.ProfileItemContextMenuVm.ContextMenuActionExecuted += OnGridProfileContextMenuActionExecuted;
        Items.Add(profileItemVm);
      }

      foreach (var secMapsSwitcher in profilesProvider.GetSecMapsSwitchers())
      {
        // Each map of the switcher is matched to a loaded GridProfileVm by Equals on SecMap, and
        // maps with no match are dropped. For example, maps A, B, C where only A and C were loaded
        // give the list [A, C], in that order.
        List<GridProfileVm> gridProfiles = ((IEnumerable<SecMap>)secMapsSwitcher.Maps)
          .Select(secMap => _avaliableProfileGridsReadOnly.FirstOrDefault(profileVm => Equals(profileVm.SecMap, secMap)))
          .Where(gridProfileVm => gridProfileVm != null)
          .ToList();

        var gridsSequenceVm = new GridsSequenceVm(secMapsSwitcher, gridProfiles, _avaliableProfileGridsReadOnly);
        var profileItemVm = new ProfileItemVm(gridsSequenceVm) { ProfileItemContextMenuVm = new ProfileItemContextMenuVm() };
        // Sequences loaded here get the same NewProfileGridRequested handler as ones made by
        // CreateProfileTour.
        gridsSequenceVm.NewProfileGridRequested += CreateProfileGrid;
        profileItemVm.ProfileItemContextMenuVm.ContextMenuActionExecuted += OnGridsSequenceContextMenuActionExecuted;
        Items.Add(profileItemVm);
      }

      // Null when the configuration has no maps and no switchers.
      SelectedItem = Items.FirstOrDefault();
      AreProfilesEnabled = true;
      AreGridsSequencesEnabled = true;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Профили сеток и последовательности профилей
    /// </summary>
    public ObservableCollection<ProfileItemVm> Items { get; }

    /// <summary>
    /// Выбранный элемент списка
    /// </summary>
    public ProfileItemVm SelectedItem
    {
      get => NotifyPropertyGet(() => SelectedItem);
      set => NotifyPropertySet(() => SelectedItem, value);
    }

    /// <summary>
    /// Доступны ли профили сеток
    /// </summary>
    public bool AreProfilesEnabled
    {
      get => NotifyPropertyGet(() => AreProfilesEnabled);
      set
      {
        // Skipping equal values stops a needless re-filter that would also move the selection.
        if (AreProfilesEnabled == value)
          return;

        NotifyPropertySet(() => AreProfilesEnabled, value);
        StartFilterBySearchText();
      }
    }

    /// <summary>
    /// Доступны ли последовательности профилей
    /// </summary>
    public bool AreGridsSequencesEnabled
    {
      get => NotifyPropertyGet(() => AreGridsSequencesEnabled);
      set
      {
        if (AreGridsSequencesEnabled == value)
          return;

        NotifyPropertySet(() => AreGridsSequencesEnabled, value);
        StartFilterBySearchText();
      }
    }
    #endregion

    #region Commands
    /// <summary>
    /// Команда создания профиля сеток
    /// </summary>
    public ICommand CreateProfileGridCommand { get; private set; }

    /// <summary>
    /// Команда создания последовательности профилей
    /// </summary>
    public ICommand CreateProfileTourCommand { get; private set; }
    #endregion

    #region Private methods
    /// <summary>
    /// An item is disabled only when the flag for its content type is off. The selection is then
    /// set to the first enabled item, even if the old selection is still enabled. For example, with
    /// profiles off and items [P1, S1], P1 is disabled and S1 becomes selected. If nothing is
    /// enabled, the selection becomes null.
    /// </summary>
    void StartFilterBySearchText()
    {
      FilterApplied?.Invoke();

      foreach (var item in Items)
      {
        if (item.ItemContentVm is GridProfileVm && !AreProfilesEnabled)
          item.IsEnabled = false;
        else if (item.ItemContentVm is GridsSequenceVm && !AreGridsSequencesEnabled)
          item.IsEnabled = false;
        else
          item.IsEnabled = true;
      }

      SelectedItem = Items.FirstOrDefault(item => item.IsEnabled);
    }

    void CreateProfileGrid(object o)
    {
      CreateProfileGrid();
    }

    /// <summary>
    /// The name number is the count of grid profile items plus one. For example, with 2 profiles
    /// the new one is named the default name followed by " 3".
    /// </summary>
    void CreateProfileGrid()
    {
      var gridType = GridProfileVm.DefaultGridType;
      var name = Localization.Strings.Configurator.MapsConfigEditor.NewProfileDefaultName
                 + string.Format(" {0}", Items.Count(t => t.ItemContentVm is GridProfileVm) + 1);

      // The SecMap is added to the configuration first. Adding the item to Items then puts the
      // profile into the available list through the CollectionChanged handler.
      var profileItemVm = new ProfileItemVm(new GridProfileVm(_profilesProvider.CreateNewSecMap(name, gridType), _profilesProvider)) { ProfileItemContextMenuVm = new ProfileItemContextMenuVm() };
      profileItemVm.ProfileItemContextMenuVm.ContextMenuActionExecuted += OnGridProfileContextMenuActionExecuted;
      Items.Add(profileItemVm);

      // If the new item is filtered out, the selection stays on the first enabled item that the
      // filter chose.
      StartFilterBySearchText();

      if (profileItemVm.IsEnabled)
        SelectedItem = profileItemVm;
    }

    void CreateProfileTour(object obj)
    {
      // A new sequence starts with a 10-second interval and no steps.
      var intervalBetweenMapSecs = 10;
      var name = Localization.Strings.Configurator.ProfilesEditor.NewProfileTourDefaultName
                 + string.Format(" {0}", Items.Count(t => t.ItemContentVm is GridsSequenceVm) + 1);

      var gridsSequenceVm = new GridsSequenceVm(_profilesProvider.CreateNewSecMapSwitcher(name, intervalBetweenMapSecs), new List<GridProfileVm>(), _avaliableProfileGridsReadOnly);
      // When a sequence asks for a new grid profile, one is created in this list.
      gridsSequenceVm.NewProfileGridRequested += CreateProfileGrid;

      var profileItemVm = new ProfileItemVm(gridsSequenceVm) { ProfileItemContextMenuVm = new ProfileItemContextMenuVm() };
      profileItemVm.ProfileItemContextMenuVm.ContextMenuActionExecuted += OnGridsSequenceContextMenuActionExecuted;
      Items.Add(profileItemVm);

      StartFilterBySearchText();

      if (profileItemVm.IsEnabled)
        SelectedItem = profileItemVm;
    }

    /// <summary>
    /// Acts on SelectedItem. The profile is first removed from every sequence, then from the
    /// configuration. The selection moves to the next item, or else the previous one, before the
    /// item is removed from Items. That removal also takes the profile out of the available list.
    /// </summary>
    void OnGridProfileRemoved()
    {
      var selectedItem = SelectedItem;
      if (selectedItem == null)
        return;

      var gridProfileVm = selectedItem.ItemContentVm as GridProfileVm;
      if (gridProfileVm == null)
        return;

      foreach (var gridsSequenceVm in Items
                 .Where(profileItemVm => profileItemVm.ItemContentVm is GridsSequenceVm)
                 .Select(profileItemVm => profileItemVm.ItemContentVm as GridsSequenceVm))
      {
        gridsSequenceVm.RemoveGridProfile(gridProfileVm);
      }

      _profilesProvider.RemoveSecMap(gridProfileVm.SecMap);
      selectedItem.ProfileItemContextMenuVm.ContextMenuActionExecuted -= OnGridProfileContextMenuActionExecuted;

      SelectedItem = Items.NextOrDefault(selectedItem) ?? Items.PreviousOrDefault(selectedItem);
      Items.Remove(selectedItem);
    }

    /// <summary>
    /// Unlike grid profile deletion, no confirmation is asked. The switcher leaves the
    /// configuration only after the item has left Items.
    /// </summary>
    void OnGridsSequenceRemoved()
    {
      var selectedItem = SelectedItem;
      if (selectedItem == null)
        return;

      selectedItem.ProfileItemContextMenuVm.ContextMenuActionExecuted -= OnGridsSequenceContextMenuActionExecuted;

      SelectedItem = Items.NextOrDefault(selectedItem) ?? Items.PreviousOrDefault(selectedItem);
      Items.Remove(selectedItem);

      if (selectedItem.ItemContentVm is GridsSequenceVm gridsSequenceVm)
      {
        _profilesProvider.RemoveSecMapSwitcher(gridsSequenceVm.SecMapsSwitcher);
        gridsSequenceVm.NewProfileGridRequested -= CreateProfileGrid;
      }
    }

    void NotifyAboutItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      // Only Add and Remove are mirrored. A Reset raised by Clear carries no OldItems, so it
      // leaves _avaliableProfileGrids unchanged. Sequence items are ignored either way.
      if (notifyCollectionChangedEventArgs.NewItems != null)
      {
        foreach (var newItem in notifyCollectionChangedEventArgs.NewItems)
        {
          if (newItem is ProfileItemVm profileItemVm && profileItemVm.ItemContentVm is GridProfileVm gridProfileVm)
            _avaliableProfileGrids.Add(gridProfileVm);
        }
      }

      if (notifyCollectionChangedEventArgs.OldItems != null)
      {
        foreach (var oldItem in notifyCollectionChangedEventArgs.OldItems)
        {
          if (oldItem is ProfileItemVm profileItemVm && profileItemVm.ItemContentVm is GridProfileVm gridProfileVm)
            _avaliableProfileGrids.Remove(gridProfileVm);
        }
      }
    }

    /// <summary>
    /// Edit and Delete apply to SelectedItem, not necessarily to the item whose menu raised them;
    /// any other action is ignored.
    /// </summary>
    void OnGridsSequenceContextMenuActionExecuted(ContextMenuAction contextMenuAction)
    {
      if (contextMenuAction == ContextMenuAction.Edit)
      {
        SelectedItem.Edit();
        return;
      }

      if (contextMenuAction == ContextMenuAction.Delete)
        OnGridsSequenceRemoved();
    }

    void OnGridProfileContextMenuActionExecuted(ContextMenuAction contextMenuAction)
    {
      if (contextMenuAction == ContextMenuAction.Edit)
      {
        SelectedItem.Edit();
        return;
      }

      if (contextMenuAction == ContextMenuAction.Delete)
      {
        // If the user declines, nothing is removed and the selection stays as it is.
        if (!_userInteractiveService.CanDeleteElement())
          return;

        OnGridProfileRemoved();
      }
    }
    #endregion
  }
}
