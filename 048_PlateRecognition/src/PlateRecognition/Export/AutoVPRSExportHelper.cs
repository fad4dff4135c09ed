/*
 * Pages plate-recognition events out of the archive and passes each one to a result callback, with
 * the channel name, direction text and matching car-record data added. ExportAsync first fetches
 * and delivers one event. It then asks GetPlatesAsync for batches of Part events, starting each
 * query at the last delivered event's time plus an offset that skips same-time events already
 * seen, and drops each batch's first element as a repeat. Cancellation is checked before each
 * delivery, errors are logged and not rethrown, and the finished callback runs however the export
 * ends.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Core.Events;
using PlateRecognition.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PlateRecognition.Export
{
    public class AutoVPRSExportHelper
    {
        /// <summary>
        /// Event type id passed to every archive search, so only events of this type come back.
        /// </summary>
        public static readonly Guid PlateRecognitionEventGuid = new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A");

        private readonly IPluginClientToolSet _pluginToolSet;
        private readonly IArchiveEventsReader _reader;
        private readonly List<CarRecord> _carRecords;
        private readonly SelectedItemsStrict<Guid> _channelId;
        private readonly DateTime? _startTime;
        private readonly DateTime? _finishTime;
        private readonly RawQueryOptions _options;
        private readonly Action<AutoVPRSExportResult> _resultCallback;
        private readonly Action _exportFinished;
        private readonly CancellationToken _cancellationToken;

        /// <summary>
        /// Batch size for each paged query; the first item of a batch repeats the last delivered
        /// event, so a batch adds at most 19 new ones.
        /// </summary>
        private const int Part = 20;

        public AutoVPRSExportHelper(IPluginClientToolSet pluginToolSet, IArchiveEventsReader reader, List<CarRecord> carRecords,
            SelectedItemsStrict<Guid> channelIds, DateTime? startTime, DateTime? finishTime, RawQueryOptions options,
            Action<AutoVPRSExportResult> resultCallback, Action exportFinished, CancellationToken cancellationToken)
        {
            _pluginToolSet = pluginToolSet;
            _reader = reader;
            _carRecords = carRecords;
            _channelId = channelIds;
            _startTime = startTime;
            _finishTime = finishTime;
            _resultCallback = resultCallback;
            _options = options;
            _exportFinished = exportFinished;
            _cancellationToken = cancellationToken;
        }

        public async Task ExportAsync()
        {
            // These three values carry the paging position between batches: the next query starts
            // at timeOffset and skips offset events.
            int offset = 0;
            DateTime? timeOffset = _startTime;
            DateTime? lastTime = null;

            try
            {
                // Delivers the first event. lastTime stays null, so in the first loop batch this
                // same event comes first, is skipped as firstElem and sets lastTime.
                List<AutoVPRSExportResult> results = await GetPlatesAsync(_reader, _channelId, _startTime, _finishTime, 0, 1, _options);
                if (results != null && results.Count > 0 && !_cancellationToken.IsCancellationRequested)
                    _resultCallback(results[0]);

                while (!_cancellationToken.IsCancellationRequested)
                {
                    // The first event of each batch is the one delivered last, so it only updates
                    // the paging state.
                    bool firstElem = true;
                    // The loop ends when a batch holds nothing past the event already delivered;
                    // a batch shorter than Part does not stop it.
                    results = await GetPlatesAsync(_reader, _channelId, timeOffset, _finishTime, offset, Part, _options);
                    if (results != null && results.Count > 1 && !_cancellationToken.IsCancellationRequested)
                    {
                        foreach (AutoVPRSExportResult plateResult in results)
                        {
                            // Returning here still runs the finally block, so the finished
                            // callback also fires on cancellation.
                            if (_cancellationToken.IsCancellationRequested)
                                return;

                            // offset counts the events delivered at lastTime after the first one,
                            // so the next query from timeOffset starts at the last one delivered.
                            // Example: a batch ending B(t2), C(t2) leaves offset 1, and the next
                            // query from t2 skips B and starts at C, which is dropped as
                            // firstElem. A new timestamp resets offset to 0.
                            if (plateResult.TimeUtc == lastTime)
                                offset += firstElem ? 0 : 1;
                            else
                                offset = 0;

                            lastTime = plateResult.TimeUtc;
                            timeOffset = lastTime;
                            if (!firstElem)
                                _resultCallback(plateResult);
                            else
                                firstElem = false;
                        }
                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by a callback, is logged and swallowed, so the
                // task completes normally.
                PlateRecognitionCommon.Logger.LogException(ex, "Экспорт - Общее исключение");
            }
            finally
            {
                _exportFinished?.Invoke();
            }
        }

        private async Task<List<AutoVPRSExportResult>> GetPlatesAsync(IArchiveEventsReader reader, SelectedItemsStrict<Guid> channelId, DateTime? startTime,
            DateTime? finishTime, int startOffset, int limit, RawQueryOptions options)
        {
            List<AutoVPRSExportResult> result = new List<AutoVPRSExportResult>();

            SpecialEventsSearchParams searchParams = new SpecialEventsSearchParams(channelId, PlateRecognitionEventGuid,
                SelectedItems<EventCategories>.CreateAll(), startTime, finishTime, true, startOffset, limit, null, options);

            FindSpecialEventsResult plateResults = await reader.FindSpecialEventsAsync(searchParams);

            if (plateResults.Events != null && plateResults.Events.Length > 0)
            {
                foreach (IArchiveEvent recogEvent in plateResults.Events)
                {
                    // An event whose raw event is not a PlateRecognizedEvent is dropped, so the
                    // list can be shorter than what the reader returned.
                    PlateRecognizedEvent plateEv = recogEvent.RawEvent as PlateRecognizedEvent;
                    if (plateEv != null)
                    {
                        string channelName = "";
                        // Scans the reader's whole channel list for each event. The last matching
                        // entry wins, and an unknown channel leaves the name empty.
                        foreach (RawChannelInfo channelInfo in reader.GetChannels(null))
                        {
                            if (channelInfo.Id == recogEvent.ChannelId)
                                channelName = channelInfo.Name;
                        }

                        string directionDescr = GetDirectionDescr(recogEvent.ChannelId, plateEv.Direction);
                        AutoVPRSExportResult plateResult = new AutoVPRSExportResult
                        {
                            TimeUtc = recogEvent.RawEvent.EventTime,
                            PlateText = plateEv.PlateText,
                            PlateTextFormat = plateEv.PlateTextFormat,
                            Reliability = plateEv.Reliability,
                            Speed = plateEv.Speed,
                            Channels = channelName,
                            Direction = directionDescr,
                        };

                        // Takes the first record whose plate matches ignoring spaces and case,
                        // e.g. "A123BC" matches a stored "a 123 bc". With no match, the owner, car
                        // and group fields stay unset.
                        CarRecord carRecord = _carRecords.FirstOrDefault(record => record.Like(plateEv.PlateText));
                        if (carRecord != null)
                        {
                            plateResult.FirstName = carRecord.CarOwnerFirstName;
                            plateResult.LastName = carRecord.CarOwnerSecondName;
                            plateResult.Patronymic = carRecord.CarOwnerThirdName;
                            plateResult.CarBrand = carRecord.CarModel;
                            plateResult.CarColor = carRecord.CarColor;
                            plateResult.AdditionalInfo = carRecord.AdditionalInfo;
                            string carGroupName = String.Empty;
                            // Joins group names with ", ", e.g. two groups give "Staff, Guests";
                            // an empty Groups list gives an empty string.
                            int i = 0;
                            foreach (var carGroup in carRecord.Groups)
                            {
                                if (i++ != 0)
                                    carGroupName += ", ";
                                carGroupName += carGroup.Name;
                            }
                            plateResult.Groups = carGroupName;
                        }

                        result.Add(plateResult);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The localized direction text is always looked up, but it is returned only when the
        /// channel's settings have PluginUseDirection on; otherwise the result is an empty string.
        /// </summary>
        private string GetDirectionDescr(Guid channelId, int direction)
        {
            ChannelSettings channelSettings = CurrentSettings(channelId);
            bool pluginUseDirection = channelSettings != null && channelSettings.PluginUseDirection;
            string directionDescr = EnumDescriptionUtils.GetEnumDescriptionFromIntValue(typeof(Directions), direction, LocalizationManager.LocManager).ToString();

            if (pluginUseDirection)
                return directionDescr;

            return "";
        }

        /// <summary>
        /// Asks each recognition engine id in turn for this channel's plugin settings and keeps the
        /// first one that has channel-specific settings; if none has them, a new default
        /// ChannelSettings is returned. If the settings are of another type, the as cast gives
        /// null, which GetDirectionDescr treats as direction off.
        /// </summary>
        private ChannelSettings CurrentSettings(Guid channelId)
        {
            PluginSettings pluginSettings = new PluginSettings()
            {
                channelSpecificSettings = null,
                generalSettings = null,
            };
            foreach (var engineId in PlateRecognitionCommon.RecognitionEnginesIds)
            {
                pluginSettings = _pluginToolSet.ConfigReader.GetFullPluginSettingsForChannel(engineId, channelId);
                if (pluginSettings.channelSpecificSettings != null)
                    break;
            }
            if (pluginSettings.channelSpecificSettings == null)
                return new ChannelSettings();
            else
                return pluginSettings.channelSpecificSettings as ChannelSettings;
        }
    }
}
