/*
 * Edits one automatic grid-switching sequence: a list of OneGridInSequenceVm entries shown in the
 * UI, paired one-to-one by index with SecMapsSwitcher.Maps, the maps the switcher cycles through.
 * Each add, remove, move or profile change on an entry applies the same index operation to Maps,
 * so both lists keep the same order. Entries report context-menu actions and profile changes
 * through events wired in ConstructGridInSequenceItem, and the handlers act on SelectedItem or on
 * the sending entry. The shared pool of available profile grids is watched so
 * IsAvailableProfileGridsEmpty follows its count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabProfiles.Profiles;
using GUISDK;
using Localization;

namespace Configurator.TabProfiles.GridsAutoSwitching
{
    internal class GridsSequenceVm : NamedEditableItemVm
    {
        public const int DefaultIntervalBetweenMapSecs = 10;

        /// <summary>
        /// Shared pool of profiles: new entries start with its first item, and each entry gets it
        /// as its list of choices.
        /// </summary>
        private readonly ReadOnlyObservableCollection<GridProfileVm> _availableProfileGrids;

        public GridsSequenceVm(SecMapsSwitcher secMapsSwitcher, IEnumerable<GridProfileVm> profileGrids, ReadOnlyObservableCollection<GridProfileVm> availableProfileGrids) : base(secMapsSwitcher.Name)
        {
            SecMapsSwitcher = secMapsSwitcher;
            _availableProfileGrids = availableProfileGrids;
            GridsSequence = new ObservableCollection<OneGridInSequenceVm>();
            // Builds entries only and adds no maps, so profileGrids must already be in the same
            // order as SecMapsSwitcher.Maps.
            foreach (GridProfileVm gridProfileVm in profileGrids)
            {
                var gridInSequence = ConstructGridInSequenceItem(gridProfileVm);
                GridsSequence.Add(gridInSequence);
            }

            // Null when profileGrids is empty.
            SelectedItem = GridsSequence.FirstOrDefault();
            // Goes through the setter, which writes the same value back to
            // SecMapsSwitcher.Interval.
            IntervalBetweenGridSwitchSecs = SecMapsSwitcher.Interval;
            AddCommand = new RelayCommand(AddProfile);
            CreateNewProfileGridCommand = new RelayCommand(CreateNewProfileGrid);

            if (_availableProfileGrids != null)
            {
                ((INotifyCollectionChanged)_availableProfileGrids).CollectionChanged += OnAvailableProfileGridsChanged;
            }

            IsAvailableProfileGridsEmpty = _availableProfileGrids.Count == 0;
        }

        public SecMapsSwitcher SecMapsSwitcher { get; }
        public ObservableCollection<OneGridInSequenceVm> GridsSequence { get; }
        public OneGridInSequenceVm SelectedItem
        {
            get { return NotifyPropertyGet(() => SelectedItem); }
            set { NotifyPropertySet(() => SelectedItem, value); }
        }

        /// <summary>
        /// Seconds between grid switches; every assignment is also written straight to
        /// SecMapsSwitcher.Interval.
        /// </summary>
        public int IntervalBetweenGridSwitchSecs
        {
            get { return NotifyPropertyGet(() => IntervalBetweenGridSwitchSecs); }
            set
            {
                NotifyPropertySet(() => IntervalBetweenGridSwitchSecs, value);
                SecMapsSwitcher.Interval = value;
            }
        }

        public ICommand AddCommand { get; }
        public ICommand CreateNewProfileGridCommand { get; }

        /// <summary>
        /// Raised with no arguments by CreateNewProfileGridCommand; this class creates no profile
        /// itself.
        /// </summary>
        public event Action NewProfileGridRequested;

        public bool IsAvailableProfileGridsEmpty
        {
            get { return NotifyPropertyGet(() => IsAvailableProfileGridsEmpty); }
            set { NotifyPropertySet(() => IsAvailableProfileGridsEmpty, value); }
        }

        /// <summary>
        /// Removes every sequence entry showing this profile together with the map at the same
        /// index.
        /// </summary>
        public void RemoveGridProfile(GridProfileVm gridProfileVm)
        {
            // ToList takes a snapshot of the matches so GridsSequence can change inside the loop;
            // each removal takes the map at the entry's current index, which shifts as earlier
            // entries go.
            foreach (var oneGridInSequenceVm in GridsSequence.Where(oneGridInSequenceVm => oneGridInSequenceVm.SelectedGridItem == gridProfileVm).ToList())
            {
                int index = GridsSequence.IndexOf(oneGridInSequenceVm);
                GridsSequence.Remove(oneGridInSequenceVm);
                SecMapsSwitcher.Maps.RemoveAt(index);
            }

            // Then removes a map equal to the profile's SecMap, but only if some map in Maps still
            // carries its Id.
            RemoveMap(gridProfileVm.SecMap);
        }

        /// <summary>
        /// Copies a non-empty new name to the switcher; the copy is also skipped while
        /// SecMapsSwitcher is still unset.
        /// </summary>
        protected override void NotifyNameChanged(string newName)
        {
            if (SecMapsSwitcher != null && !string.IsNullOrEmpty(newName))
            {
                SecMapsSwitcher.Name = newName;
            }
        }

        /// <summary>
        /// Appends the first available profile rather than a chosen one and does nothing when the
        /// pool is empty; the matching map goes to the end of Maps so the indexes stay paired.
        /// </summary>
        private void AddProfile(object obj)
        {
            var selectedGridProfile = _availableProfileGrids.FirstOrDefault();
            if (selectedGridProfile == null)
            {
                return;
            }

            var gridInSequenceVm = ConstructGridInSequenceItem(selectedGridProfile);
            GridsSequence.Add(gridInSequenceVm);

            AddMap(selectedGridProfile.SecMap);

            SelectedItem = gridInSequenceVm;
        }

        private void CreateNewProfileGrid(object obj)
        {
            NewProfileGridRequested?.Invoke();
        }

        /// <summary>
        /// Entries report only the action, so it is applied to SelectedItem; any value other than
        /// Remove, MoveDown or MoveUp throws.
        /// </summary>
        private void OnItemCommandExecuted(ContextMenuAction menuAction)
        {
            OneGridInSequenceVm selectedItem = SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            switch (menuAction)
            {
                case ContextMenuAction.Remove:
                    {
                        OnItemRemoved();
                        break;
                    }
                case ContextMenuAction.MoveDown:
                    {
                        MoveDownItem(selectedItem);
                        break;
                    }
                case ContextMenuAction.MoveUp:
                    {
                        MoveUpItem(selectedItem);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(menuAction), menuAction, null);
            }
        }

        private void MoveDownItem(OneGridInSequenceVm selectedItem)
        {
            int oldIndex = GridsSequence.IndexOf(selectedItem);
            // The last entry cannot move down: with 3 entries, index 2 >= 2 returns.
            if (oldIndex >= GridsSequence.Count - 1)
            {
                return;
            }
            int newIndex = oldIndex + 1;

            GridsSequence.Move(oldIndex, newIndex);
            MoveMap(oldIndex, newIndex);
        }

        private void MoveUpItem(OneGridInSequenceVm selectedItem)
        {
            int oldIndex = GridsSequence.IndexOf(selectedItem);
            // The first entry (index 0) cannot move up, and an unknown item (IndexOf gives -1)
            // also returns here.
            if (oldIndex <= 0)
            {
                return;
            }
            int newIndex = oldIndex - 1;
            
            GridsSequence.Move(oldIndex, newIndex);
            MoveMap(oldIndex, newIndex);
        }

        private void OnItemRemoved()
        {
            OneGridInSequenceVm toRemove = SelectedItem;

            if (toRemove == null)
            {
                return;
            }

            // Handlers are detached so the removed entry no longer reaches this view model.
            toRemove.ItemCommandExecuted -= OnItemCommandExecuted;
            toRemove.ItemSecMapChanged -= OnItemSecMapChanged;

            // Selection moves to the next entry, else to the previous one, else to null when this
            // was the only entry.
            SelectedItem = GridsSequence.NextOrDefault(toRemove) ?? GridsSequence.PreviousOrDefault(toRemove);

            // Read before Remove, because the matching map is removed at this same index.
            int removedIndex = GridsSequence.IndexOf(toRemove);
            GridsSequence.Remove(toRemove);
            GridProfileVm gridProfileVm = toRemove.SelectedGridItem;
            // An entry with no profile removes no map.
            if (gridProfileVm == null)
            {
                return;
            }

            // Removes the map at this entry's index, so both lists stay aligned even when a
            // profile appears twice.
            SecMapsSwitcher.Maps.RemoveAt(removedIndex);
        }

        private void OnItemSecMapChanged(OneGridInSequenceVm sender, GridProfileVm gridProfileVm)
        {
            // The entry's position picks which map is replaced by the newly chosen profile's map.
            int index = GridsSequence.IndexOf(sender);
            ReplaseMapByIndex(index, gridProfileVm.SecMap);
        }

        private void RemoveMap(SecMap secMap)
        {
            // Remove is attempted only when some map has the same Id.
            if (SecMapsSwitcher.Maps.All(x => x.Id != secMap.Id))
            {
                return;
            }

            SecMapsSwitcher.Maps.Remove(secMap);
        }

        private void MoveMap(int oldIndex, int newIndex)
        {
            // Mirrors ObservableCollection.Move: moving 1 to 2 among three maps removes at 1, then
            // inserts at 2, which is now the end.
            var secMap = SecMapsSwitcher.Maps[oldIndex];

            SecMapsSwitcher.Maps.RemoveAt(oldIndex);
            SecMapsSwitcher.Maps.Insert(newIndex, secMap);
        }

        private void AddMap(SecMap secMap)
        {
            SecMapsSwitcher.Maps.Add(secMap);
        }

        private void ReplaseMapByIndex(int index, SecMap secMap)
        {
            SecMapsSwitcher.Maps[index] = secMap;
        }

        private OneGridInSequenceVm ConstructGridInSequenceItem(GridProfileVm selectedGridProfile)
        {
            // Every entry is subscribed here and unsubscribed in OnItemRemoved.
            var gridInSequence = new OneGridInSequenceVm(_availableProfileGrids, selectedGridProfile);
            gridInSequence.ItemCommandExecuted += OnItemCommandExecuted;
            gridInSequence.ItemSecMapChanged += OnItemSecMapChanged;

            return gridInSequence;
        }

        private void OnAvailableProfileGridsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recomputed on every kind of change, including Reset.
            IsAvailableProfileGridsEmpty = _availableProfileGrids.Count == 0;
        }
    }
}
