using System;
using System.Collections.Generic;

namespace GUISDK
{
    /// <summary>
    /// How a request for a page of archive records ended. OK and ReturnFoundItems (more may come),
    /// ArchiveEnds and FinishProviderAndReturnFoundItems (nothing more) are the same answers under the
    /// names the providers use.
    /// </summary>
    public enum StatusOfArchiveRequest
    {
        OK = 0,
        ReturnFoundItems = OK,
        ArchiveEnds = 1,
        FinishProviderAndReturnFoundItems = ArchiveEnds
    }

    /// <summary>Where a <see cref="ScrollableListView"/> takes its records from, a page at a time.</summary>
    public interface IScrollableListViewArchiveProvider
    {
        /// <summary>A page of records has arrived.</summary>
        event Action<List<IScrollableListViewItem>> NewItemsFromArchive;

        /// <summary>A request is answered; ArchiveEnds when there is no record past the page.</summary>
        event Action<StatusOfArchiveRequest> EndOfItems;

        /// <summary>The most lines that the list keeps.</summary>
        int MaxItemsCountInLogic { get; }

        /// <summary>How many records one request asks for.</summary>
        int ArchiveRequestCount { get; }

        /// <summary>Records before maxTime, newest first (all the newest when null).</summary>
        void GetArchiveItemsSortByDesc(DateTime? maxTime, int count);

        /// <summary>Records after minTime, oldest first (from the oldest when null).</summary>
        void GetArchiveItemsSortByAsc(DateTime? minTime, int count);
    }
}
