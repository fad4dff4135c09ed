using System;

namespace GUISDK
{
    /// <summary>A line of a <see cref="ScrollableListView"/>: an archive record with its time.</summary>
    public interface IScrollableListViewItem
    {
        /// <summary>The record's time; the list pages through the archive by it.</summary>
        DateTime DateTime { get; }

        /// <summary>Whether the other line shows the same record.</summary>
        bool Equals(IScrollableListViewItem newScrollableListViewItem);
    }
}
