/*
 * Code-behind for the profile selector that connects its search box to ProfileItemSelectorVm. It
 * follows the current view model through DataContextChanged and clears the search box when that
 * view model applies a filter. As the user types, it fills the search box's suggestion list with
 * items whose names contain the typed text. When a suggestion is clicked, it selects the matching
 * item. The search handlers are attached on Loaded, once the named controls GridList and
 * ProfileItemFilter1 are ready.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GUISDK;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Вью селектора записей Profile в ProfileEditor
    /// </summary>
    internal partial class ProfileItemSelectorView
    {
        private ProfileItemSelectorVm _vm;

        /// <summary>
        /// Конструктор класса ProfileItemSelectorView
        /// </summary>
        public ProfileItemSelectorView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // The old view model is unsubscribed before switching, so a replaced view model no
            // longer clears this view's filter; a DataContext of another type leaves _vm null and
            // every handler returns early.
            if (_vm != null)
            {
                _vm.FilterApplied -= OnFilterApplied;
            }

            _vm = args.NewValue as ProfileItemSelectorVm;
            if (_vm != null)
            {
                _vm.FilterApplied += OnFilterApplied;
            }
        }

        private void OnFilterApplied()
        {
            ProfileItemFilter1.Clear();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Search results are shown over GridList.
            ProfileItemFilter1.SetControlForResults(GridList);
            ProfileItemFilter1.TextChangedDelayed += SearchTextBox_TextChangedDelayed;
            ProfileItemFilter1.SearchItemClicked += SearchTextBoxOnSearchItemClicked;
        }

        private void SearchTextBoxOnSearchItemClicked(TreeViewModel obj)
        {
            if (_vm == null)
            {
                return;
            }

            var selectedItem = obj as ViewTreeViewModel;
            if (selectedItem == null)
            {
                return;
            }

            // The match is made by reference on the content view model, because suggestions wrap
            // an item's content rather than the list item itself; a suggestion with no matching
            // item changes nothing.
            var vmItem = _vm.Items.FirstOrDefault(a => a.ItemContentVm == selectedItem.ItemContentVm);
            if (vmItem == null)
            {
                return;
            }

            _vm.SelectedItem = vmItem;
        }

        private void SearchTextBox_TextChangedDelayed(object sender, System.EventArgs e)
        {
            if (_vm == null)
            {
                return;
            }

            var searchTextBox = sender as SearchTextBox;
            if (searchTextBox == null)
            {
                return;
            }
            // Matching is a case-insensitive substring test: typing "Day" becomes "day" and
            // matches a profile named "Weekday"; empty or whitespace-only text just clears the
            // suggestions.
            var searchText = searchTextBox.Text.ToLower();
            if (string.IsNullOrEmpty(searchText) || string.IsNullOrWhiteSpace(searchText))
            {
                searchTextBox.SearchListContent.Clear();
                return;
            }

            var itemList = new List<ViewTreeViewModel>();
            foreach (var item in _vm.Items)
            {
                if (!item.ItemContentVm.Name.ToLower().Contains(searchText.ToLower()))
                {
                    continue;
                }

                // Each match is wrapped in a new Profile-type ViewTreeViewModel that keeps the
                // item's content view model, so a later click can be mapped back to the list item.
                itemList.Add(new ViewTreeViewModel(item.ItemContentVm, TreeItemType.Profile)
                {
                    Name = item.ItemContentVm.Name
                });
            }

            // The suggestion list is replaced only after all matches have been gathered.
            searchTextBox.SearchListContent.Clear();
            searchTextBox.SearchListContent.AddRange(itemList);
        }
    }
}
