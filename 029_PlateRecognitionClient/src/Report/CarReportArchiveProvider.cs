/*
 * Pages plate-recognition events out of the archive for a scrolling report list. SetParams must be
 * called first, because both paging methods read the stored search options. Each page request
 * narrows the time window, fetches the catalogue records and the matching special events, and
 * turns each plate event into a viewer item. It then raises NewItemsFromArchive with the sorted
 * page, followed by EndOfItems to say whether more pages remain. Double-clicking an item, or
 * getting a license error, is reported through separate events.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using AutoVPRSPlugin;
using GUISDK;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Visualizing;
using System;
using System.Collections.Generic;
using System.Linq;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Report
{
    internal class CarReportArchiveProvider :  IDisposable, IScrollableListViewArchiveProvider
    {
        /// <summary>
        /// Set by SetParams and read on every page request; it holds the channel selection and the
        /// overall start and finish times.
        /// </summary>
        private UnifiedLogEventsSearchParams _options;
        private RawQueryOptions _queryOptions;
        private readonly ICarContext _carContext;

        public event Action<List<IScrollableListViewItem>> NewItemsFromArchive;
        public event Action<StatusOfArchiveRequest> EndOfItems;
        public event Action NeedShowFullScreen;
        public event Action LicenseErrorDetected;

        /// <summary>
        /// Special event type searched for here; CreateReportState also puts it into the search
        /// options.
        /// </summary>
        public static Guid EventId = new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A");

        public int MaxItemsCountInLogic => 300;

        public int ArchiveRequestCount => 50;

        public CarReportArchiveProvider(ICarContext carContext)
        {
            _carContext = carContext;
        }

        /// <summary>
        /// Dropping all subscribers means handlers are no longer called or kept alive by this
        /// provider.
        /// </summary>
        public void Dispose()
        {
            NewItemsFromArchive = null;
            EndOfItems = null;
            NeedShowFullScreen = null;
            LicenseErrorDetected = null;
        }

        public void SetParams(UnifiedLogEventsSearchParams options, RawQueryOptions queryOptions)
        {
            _options = options;
            _queryOptions = queryOptions;
        }

        public void GetArchiveItemsSortByDesc(DateTime? maxTime, int count)
        {
            // Result is the earlier of the two bounds, or whichever one is present: a nullable
            // comparison with a null side is false. Example: maxTime 10:00 UTC and FinishTime
            // 12:00 gives 10:00; a null maxTime gives FinishTime; a null FinishTime gives maxTime.
            var searchTimeTo = maxTime?.ToUniversalTime();

            var searchTimeToNullable = _options.FinishTime == null ? searchTimeTo : _options.FinishTime;
            var finalSearchTime = searchTimeTo < searchTimeToNullable ? searchTimeTo : searchTimeToNullable;

            SendResults(count, _options.StartTime, finalSearchTime, true);
        }

        public void GetArchiveItemsSortByAsc(DateTime? minTime, int count)
        {
            // Mirror of the descending case: it keeps the later of the page cursor and StartTime,
            // or whichever one is present.
            var searchTimeFrom = minTime?.ToUniversalTime();

            var searchTimeFromNullable = _options.StartTime == null ? searchTimeFrom : _options.StartTime;
            var finalSearchTime = searchTimeFrom > searchTimeFromNullable ? searchTimeFrom : searchTimeFromNullable;

            SendResults(count, finalSearchTime, _options.FinishTime, false);
        }

        /// <summary>
        /// async void, so nothing outside can await it or see its exceptions; every failure is
        /// logged here and the events still fire, possibly with an empty list.
        /// </summary>
        private async void SendResults(int count, DateTime? fromTime, DateTime? toTime, bool sortByDesc)
        {
            var resList = new List<IScrollableListViewItem>();

            var eventsList = new List<IArchiveEvent>();

            try
            {
                // The car catalogue is loaded once per page and used to attach a matching record
                // to each event.
                var carRecords = await _carContext.RemoteProvider.GetRecordsAsync();

                // Guid.Empty entries are dropped from the channel selection before it becomes a
                // strict selection.
                var searchEventIds = SelectedItemsStrict<Guid>.CreateStrictSelective(_options.SelectedChannels.Items.Where((selectedChannel) => selectedChannel != Guid.Empty).ToList());

                // One more event than requested is asked for; ascending archive order is the
                // inverse of sortByDesc.
                var newThreadResult = await _carContext.PluginToolSet.ArchiveEventsReader.FindSpecialEventsAsync(
                    new SpecialEventsSearchParams(searchEventIds, EventId, SelectedItems<EventCategories>.CreateAll(),
                        fromTime, toTime, !sortByDesc, offset: 0, limit: count + 1, comment: null, queryOptions: _queryOptions));

                if (newThreadResult?.Events != null)
                {
                    eventsList.AddRange(newThreadResult.Events);
                }

                // Each event is converted on its own, so one broken event (including any raw event
                // that is not PlateRecognizedEvent, which makes the converter throw) is logged and
                // skipped without losing the rest of the page.
                foreach (var archiveEvent in eventsList)
                {
                    try
                    {
                        resList.Add(GetUnifiedLogAutoVprsListViewItem(archiveEvent, carRecords.ToList()));
                    }
                    catch (Exception e)
                    {
                        PlateRecognitionCommon.Logger.LogException(e, $"Битые данные из архива поступили в Журнал событий: {archiveEvent.RawEvent.GetType().Name}");
                    }
                }                    
            }
            catch (CarCommandLicenseException exp)
            {
                PlateRecognitionCommon.Logger.LogException(exp, "CarReportProvider");
                LicenseErrorDetected?.Invoke();
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "CarReportProvider");
            }

            // Both orders sort by the items' default comparison; the ascending page is then
            // reversed.
            if (sortByDesc)
            {
                resList.Sort();
            }
            else
            {
                resList.Sort();
                resList.Reverse();
            }

            NewItemsFromArchive?.Invoke(resList);

            // Fewer events than requested means the archive is exhausted. Example: count 50, so 51
            // are requested; 30 returned finishes the provider, while 50 or 51 keeps paging.
            if (eventsList.Count < count)
            {
                EndOfItems?.Invoke(StatusOfArchiveRequest.FinishProviderAndReturnFoundItems);
            }
            else
            {
                EndOfItems?.Invoke(StatusOfArchiveRequest.ReturnFoundItems);
            }
        }

        public CarViewerPanelItemVm GetUnifiedLogAutoVprsListViewItem(IArchiveEvent ev, List<CarRecord> carCatalogRecords)
        {
            if (ev.RawEvent is PlateRecognizedEvent newEv)
            { 
                // The catalogue record is the first one whose Like matches the recognized plate
                // text, or null if none does.
                var caRecord = carCatalogRecords.FirstOrDefault((carCatalogRecord) => carCatalogRecord.Like(newEv.PlateText));

                // Only the Alarm category marks the item as an alarm.
                var isAlarm = ev.EventCategory == EventCategories.Alarm;

                return new CarViewerPanelItemVm(newEv, ev.ChannelId, caRecord, _carContext.PluginToolSet, isAlarm)
                {
                    DoubleClickCommand = new RelayCommand((a) =>
                    {
                        NeedShowFullScreen?.Invoke();
                    })
                };
            }

            // Any archive event whose raw payload is not a plate recognition is rejected here.
            throw new CarException($"{nameof(GetUnifiedLogAutoVprsListViewItem)}-> event null");
        }
    }
}
