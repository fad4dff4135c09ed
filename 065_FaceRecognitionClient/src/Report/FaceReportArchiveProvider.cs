/*
 * Loads pages of face-detection events from the archive for a scrollable list and hands them back
 * through events instead of return values. The list calls one of the two Get methods with a
 * boundary time and a count. Each method narrows that boundary against the search window given to
 * SetParams and passes it to SendResults. SendResults queries the archive, matches events to the
 * face catalog, builds row view models, and raises NewItemsFromArchive followed by EndOfItems.
 * SetParams must run before any page request, because both Get methods read _options.
 */
using Gardalor.Archiving;
using Gardalor.Util;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using FaceRecognition.Events;
using GUISDK;
using System;
using System.Collections.Generic;
using System.Linq;
using IPluginClientToolSet = Gardalor.IPluginClientToolSet;

namespace FaceRecognition.Client.Report
{
    internal class FaceReportArchiveProvider : IDisposable, GUISDK.IScrollableListViewArchiveProvider
    {
        private readonly IFaceContext _faceContext;
        private readonly IPluginClientToolSet _pluginToolSet;

        public event Action<List<IScrollableListViewItem>> NewItemsFromArchive;
        public event Action<StatusOfArchiveRequest> EndOfItems;

        /// <summary>
        /// The same id filters the archive query in SendResults and names the event in
        /// GetFaceListViewItem.
        /// </summary>
        public static Guid EventId = new Guid("427F1CC3-2C2F-4F50-8865-56AE99C3610D");

        public event Action NeedShowFullScreen;

        public event Action LicenseErrorDetected;

        private UnifiedLogEventsSearchParams _options;
        private RawQueryOptions _queryOptions;

        public FaceReportArchiveProvider(IFaceContext faceContext)
        {
            _faceContext = faceContext;
            _pluginToolSet = faceContext.PluginToolSet;
        }

        /// <summary>
        /// With the subscribers dropped, a SendResults call still awaiting the archive after
        /// disposal raises nothing, since every raise uses ?.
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

        public int MaxItemsCountInLogic { get { return 200; } }

        public int ArchiveRequestCount { get { return 25; } }

        /// <summary>
        /// The upper bound is the earlier of FinishTime and maxTime, or whichever of them is set.
        /// For example, FinishTime 12:00 with maxTime 11:00 gives 11:00, maxTime 13:00 gives 12:00,
        /// and a null maxTime gives FinishTime; StartTime stays the lower bound.
        /// </summary>
        public void GetArchiveItemsSortByDesc(DateTime? maxTime, int count)
        {
            var maxTimeUtc = maxTime?.ToUniversalTime();
            var searchMaxTime = _options.FinishTime != null ? _options.FinishTime : maxTimeUtc;
            var searchMinTime = maxTimeUtc != null && maxTimeUtc < searchMaxTime ? maxTimeUtc : searchMaxTime;

            SendResults(count, _options.StartTime, searchMinTime, true);
        }

        /// <summary>
        /// This mirrors the descending case: the lower bound is the later of StartTime and minTime,
        /// so StartTime 08:00 with minTime 09:30 gives 09:30, and FinishTime stays the upper bound.
        /// </summary>
        public void GetArchiveItemsSortByAsc(DateTime? minTime, int count)
        {
            var minTimeUtc = minTime?.ToUniversalTime();
            var searchMinTime = _options.StartTime != null ? _options.StartTime : minTimeUtc;
            var searchMaxTime = minTimeUtc != null && minTimeUtc > searchMinTime ? minTimeUtc : searchMinTime;

            SendResults(count, searchMaxTime, _options.FinishTime, false);
        }

        /// <summary>
        /// Being async void, it cannot report back to the caller, so failures are logged here and
        /// the list still receives a result, possibly empty, and an end status.
        /// </summary>
        private async void SendResults(int count, DateTime? fromTime, DateTime? toTime, bool sortByDesc)
        {
            var resList = new List<IScrollableListViewItem>();
            var eventsList = new List<IArchiveEvent>();
            try
            {
                var faceCatalogRecords = await _faceContext.RemoteProvider.GetRecordsAsync();
                // Empty channel ids are dropped before the strict selection is built.
                var selectedChannels = SelectedItemsStrict<Guid>.CreateStrictSelective(_options.SelectedChannels.Items.Where(selectedChannel => selectedChannel != Guid.Empty).ToList());
                // One more event than requested is asked for, starting at offset 0 within the
                // narrowed window.
                var result = await _faceContext.PluginToolSet.ArchiveEventsReader.FindSpecialEventsAsync(new SpecialEventsSearchParams(selectedChannels, EventId, SelectedItems<EventCategories>.CreateAll(), fromTime,
                    toTime, !sortByDesc, 0, count + 1, null, _queryOptions));

                if (result?.Events != null)
                    eventsList.AddRange(result.Events);

                foreach (var ev in eventsList)
                {
                    // Each event is handled on its own, so one bad record is logged and skipped
                    // without losing the page. An event whose raw payload isn't a
                    // FaceDetectedNotifyEvent also ends up in this catch.
                    try
                    {
                        var faceRecord = (FaceRecord)null;
                        var faceRecognizedEvent = ev.RawEvent as FaceDetectedNotifyEvent;
                        if (faceRecognizedEvent != null)
                            faceRecord = faceCatalogRecords.FirstOrDefault(faceRec => Equals(faceRec.Id, faceRecognizedEvent.FaceId));

                        // An event whose face is not in the catalog is dropped if it still carries
                        // a name or groups; one with no such data is shown as an unknown face.
                        var isHintMasked = faceRecord == null && AreFiltersNotEmpty(faceRecognizedEvent);

                        if (isHintMasked)
                            continue;
                        var listViewItem = GetFaceListViewItem(ev, faceRecord);
                        resList.Add(listViewItem);
                    }
                    catch(Exception ex)
                    {
                        LogManager.LogException(ex,"Битые данные из архива поступили в Журнал событий: " + ev.RawEvent.GetType().Name);
                    }
                }
            }
            catch (FaceCommandLicenseException ex)
            {
                LogManager.LogException(ex, "CarReportProvider");
                LicenseErrorDetected?.Invoke();
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "CarReportProvider");
            }

            // Sort uses FaceReportRecordVm.CompareTo, which puts the newest first; the ascending
            // page is then reversed so the oldest comes first.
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

            // The test counts events read from the archive, not rows kept after filtering. If the
            // query failed before any events arrived, eventsList is empty, so for a positive count
            // ArchiveEnds is reported.
            if (eventsList.Count < count)

                EndOfItems?.Invoke(StatusOfArchiveRequest.ArchiveEnds);

            else
                EndOfItems?.Invoke(StatusOfArchiveRequest.OK);
        }

        /// <summary>
        /// Only FaceDetectedNotifyEvent payloads are accepted, and any other payload throws
        /// FaceException. The channel name is used as the converter returns it, and a double-click
        /// on the row raises NeedShowFullScreen.
        /// </summary>
        public FaceReportRecordVm GetFaceListViewItem(IArchiveEvent ev, FaceRecord faceRecord)
        {
            if (!(ev.RawEvent is FaceDetectedNotifyEvent faceDetectedEvent))
                throw new FaceException("Allert event null");

            var converter = _pluginToolSet.ToStringConverter;
            converter.TryConvertToEventName(EventId, out var eventName);
            converter.TryConvertToChannelName(ev.ChannelId, out var channelName);
            var isAlarm = ev.EventCategory == EventCategories.Alarm;
            var vm = new FaceReportRecordVm(faceDetectedEvent, channelName, faceRecord, ev.ChannelId, _faceContext, isAlarm)
            {
                DoubleClickCommand = new RelayCommand((obj) => { NeedShowFullScreen?.Invoke(); })
            };
            return vm;
        }

        /// <summary>
        /// Returns true when any of the event's first name, last name, patronymic or groups strings
        /// is non-empty.
        /// </summary>
        private bool AreFiltersNotEmpty(FaceDetectedNotifyEvent faceDetectedEvent)
        {
            var isFirstNameEmpty = string.IsNullOrEmpty(faceDetectedEvent.FirstName);
            var isLastNameEmpty = string.IsNullOrEmpty(faceDetectedEvent.LastName);
            var isPatronymicEmpty = string.IsNullOrEmpty(faceDetectedEvent.Patronymic);
            var isGroupsEmpty = string.IsNullOrEmpty(faceDetectedEvent.Groups);

            return !(isFirstNameEmpty && isLastNameEmpty && isPatronymicEmpty && isGroupsEmpty);
        }
    }
}
