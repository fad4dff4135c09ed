using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GUISDK
{
    /// <summary>
    /// A list of archive records that asks its provider for the next page when the user scrolls to
    /// the end, in the order that SortDesc sets, and keeps no more lines than the provider allows.
    /// </summary>
    public class ScrollableListView : ListView, IDisposable
    {
        private readonly ObservableCollection<IScrollableListViewItem> _items = new ObservableCollection<IScrollableListViewItem>();
        private IScrollableListViewArchiveProvider _provider;
        private bool _requestPending;
        private bool _archiveEnded;

        public ScrollableListView()
        {
            ItemsSource = _items;
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnScrollChanged));
            base.SelectionChanged += (s, e) => SelectionChanged?.Invoke(SelectedItem as IScrollableListViewItem);
        }

        /// <summary>Newest records first.</summary>
        public bool SortDesc { get; set; } = true;

        /// <summary>The selected line changed (null when none is selected).</summary>
        public new event Action<IScrollableListViewItem> SelectionChanged;

        /// <summary>A request to the provider was answered.</summary>
        public event Action EndingRequest;

        /// <summary>Clears the list and starts asking the provider for records.</summary>
        public void StartSearch(IScrollableListViewArchiveProvider provider)
        {
            StopSearch();
            _provider = provider;
            _provider.NewItemsFromArchive += OnNewItems;
            _provider.EndOfItems += OnEndOfItems;
            RequestNextPage();
        }

        /// <summary>Forgets the provider and the lines.</summary>
        public void StopSearch()
        {
            if (_provider != null)
            {
                _provider.NewItemsFromArchive -= OnNewItems;
                _provider.EndOfItems -= OnEndOfItems;
                _provider = null;
            }
            _requestPending = false;
            _archiveEnded = false;
            _items.Clear();
        }

        public void SelectFirstIfNothingSelected()
        {
            if (SelectedItem == null && _items.Count > 0)
                SelectedItem = _items[0];
        }

        public void Dispose()
        {
            StopSearch();
        }

        private void RequestNextPage()
        {
            if (_provider == null || _requestPending || _archiveEnded || _items.Count >= _provider.MaxItemsCountInLogic)
                return;
            _requestPending = true;
            DateTime? from = _items.Count == 0 ? (DateTime?)null : _items[_items.Count - 1].DateTime;
            int count = Math.Min(_provider.ArchiveRequestCount, _provider.MaxItemsCountInLogic - _items.Count);
            if (SortDesc)
                _provider.GetArchiveItemsSortByDesc(from, count);
            else
                _provider.GetArchiveItemsSortByAsc(from, count);
        }

        private void OnNewItems(List<IScrollableListViewItem> items)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (var item in items)
                {
                    if (_provider == null || _items.Count >= _provider.MaxItemsCountInLogic)
                        break;
                    if (!_items.Any(i => i.Equals(item)))
                        _items.Add(item);
                }
            }));
        }

        private void OnEndOfItems(StatusOfArchiveRequest status)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                _requestPending = false;
                _archiveEnded = status == StatusOfArchiveRequest.ArchiveEnds;
                EndingRequest?.Invoke();
            }));
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 1)
                RequestNextPage();
        }
    }
}
