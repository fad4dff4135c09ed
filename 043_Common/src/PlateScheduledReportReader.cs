/*
 * Builds the data for a scheduled plate report on one channel. ReadDataAsync hands the settings to
 * SearchPlateEventsAsync. That method first loads the cached car records on a separate
 * long-running task, because BuildQueryOptions needs them to turn group filters into plate-number
 * comparisons. It then queries the archive for plate events in the report period, using those
 * comparisons and any direction filters. The same record list is then used to match each found
 * plate and copy owner and car details onto the event. Cancellation is checked between each stage.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.Util;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Core.Events;
using PlateRecognition;
using PlateRecognition.Common;

sealed class PlateScheduledReportReader
{
    readonly Guid _channelId;
    readonly IArchiveEventsReader _archiveReader;
    readonly CarDatabaseProvider _carDatabaseProvider;

    #region Settings

    /// <summary>
    /// Read-only alias of _archiveReader, used by the archive search.
    /// </summary>
    IArchiveEventsReader _archiveEventsReader
    {
        get { return _archiveReader; }
    }

    #endregion

    #region ctor

    public PlateScheduledReportReader(IArchiveEventsReader archiveReader, CarDatabaseProvider carDatabaseProvider,
        Guid channelId)
    {
        _archiveReader = archiveReader;
        _carDatabaseProvider = carDatabaseProvider;
        _channelId = channelId;
    }

    #endregion

    /// <summary>
    ///     Асинхронное чтение данных для репорта из архива
    /// </summary>
    public async Task<PlateScheduledReportData> ReadDataAsync(IScheduledReportSettings settings,
        CancellationToken token)
    {
        // The cast throws InvalidCastException if the settings are of any other type.
        var reportSettings = (PlateScheduledReportSettings)settings;
        var finalEvents = await SearchPlateEventsAsync(reportSettings, token);

        return new PlateScheduledReportData(finalEvents);
    }

    /// <summary>
    /// Each event gets the first record whose Like matches its plate text. If no record matches,
    /// the event is marked unidentified.
    /// </summary>
    static void IdentifyPlates(IEnumerable<PlateRecognizedEvent> plateEvents,
        IReadOnlyCollection<CarRecord> records)
    {
        foreach (var e in plateEvents)
        {
            var record = records.FirstOrDefault(_ =>
                    _.Like(e.PlateText)
                    )
                ;
            FillCarInfo(e, record);
        }
    }


    static void FillCarInfo(PlateRecognizedEvent plateEvent, CarRecord record)
    {
        // Only IsIdentified is set for an unknown plate, so the other car fields keep whatever the
        // event already held.
        if (record is null)
        {
            plateEvent.IsIdentified = false;
            return;
        }

        plateEvent.FirstName = record.CarOwnerFirstName;
        plateEvent.LastName = record.CarOwnerSecondName;
        plateEvent.Patronymic = record.CarOwnerThirdName;
        plateEvent.AdditionalInfo = record.AdditionalInfo;
        plateEvent.CarBrand = record.CarModel;
        plateEvent.CarColor = record.CarColor;
        plateEvent.Groups = JoinGroupNames(record.Groups);
        plateEvent.CatalogId = record.Id;
        plateEvent.IsIdentified = true;
    }

    /// <summary>
    /// Joins names with ", ". Groups "A" and "B" give "A, B", and an empty list gives "".
    /// </summary>
    static string JoinGroupNames(IReadOnlyList<CarGroup> carGroups)
    {
        var groups = "";
        for (int i = 0; i < carGroups.Count; i++)
        {
            if (i != 0)
            {
                groups += ", ";
            }

            groups += carGroups[i].Name;
        }

        return groups;
    }

    /// <summary>
    ///     Поиск номеров, соответсвующих указанным параметрам
    /// </summary>
    private async Task<List<PlateRecognizedEvent>> SearchPlateEventsAsync(
        PlateScheduledReportSettings settings,
        CancellationToken token)
    {
        // The search is restricted to this reader's single channel.
        var channels = SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { _channelId });
        var startTime = settings.Period.StartTimeUtc;
        var endTime = settings.Period.EndTimeUtc;
        var plateEvents = new List<PlateRecognizedEvent>();

        token.ThrowIfCancellationRequested();
        // Records are loaded before the query is built, because BuildQueryOptions and
        // IdentifyPlates both use them. GetCachedRecords catches failures and returns an empty
        // list instead.
        var getCachedRecordsTask = new Task<List<CarRecord>>(GetCachedRecords, TaskCreationOptions.LongRunning);
        getCachedRecordsTask.Start();

        var cachedRecords = await getCachedRecordsTask;

        var parameters = BuildQueryOptions(settings, cachedRecords);
        token.ThrowIfCancellationRequested();

        var searchInfo = await SpecialEventsSearcher.FindSpecialEventsAsync(_archiveEventsReader, new SpecialEventsSearchParams(
            channels,
            new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A"),
            SelectedItems<EventCategories>.CreateAll(), startTime, endTime, true, 0, 10000,
            null, parameters));

        token.ThrowIfCancellationRequested();
        // A missing result or event list ends with an empty list rather than null.
        if (searchInfo?.Events == null)
        {
            return plateEvents;
        }

        foreach (var searchResult in searchInfo.Events)
        {
            // Every search result is assumed to hold a PlateRecognizedEvent; any other type makes
            // this cast throw.
            var plateEvent = (PlateRecognizedEvent)searchResult.RawEvent;
            plateEvents.Add(plateEvent);
        }

        token.ThrowIfCancellationRequested();
        IdentifyPlates(plateEvents, cachedRecords);
        return plateEvents;
    }

    static RawQueryOptions BuildQueryOptions(PlateScheduledReportSettings settings,
        IEnumerable<CarRecord> carRecords)
    {
        // Each filter applies only when its settings list is non-empty. When both apply, both
        // comparisons are added to the same options.
        var searchCarByGroup = settings.Groups.Count > 0;
        var searchByDirectionPlate = settings.DirectionForPlateNumbers.Count > 0;

        var rawQueryOptions = new RawQueryOptions();

        if (searchCarByGroup)
        {
            List<CarRecord> records;
            // Copying the sequence here also runs its enumeration. A failure there is logged and
            // treated as having no records, so the group filter still goes ahead.
            try
            {
                records = new List<CarRecord>(carRecords);
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "ReportSettings-searchCarByGroup");
                records = new List<CarRecord>();
            }

            var platesNumbers = new List<object>();
            foreach (var record in records)
            {
                // Only records with at least one group from the settings contribute. Their plate
                // number is added with whitespace removed, with one Like comparison at attribute 1
                // per entry.
                if (PlateUtils.AnyGroupMatches(record.Groups, settings.Groups))
                {
                    if (!platesNumbers.Contains(record.LicensePlateNumber))
                    {
                        platesNumbers.Add(record.GetLicensePlateNumberWithOutWhitespace());
                    }
                }
            }

            var attributeIndicies = new List<int>();
            var attributeConditions = new List<ArchiveDbDataComparisonTypes>();
            for (int i = 0; i < platesNumbers.Count; i++)
            {
                attributeIndicies.Add(1);
                attributeConditions.Add(ArchiveDbDataComparisonTypes.Like);
            }

            // When no record matched the selected groups, a single Like comparison against "-1" is
            // added, so the group filter is still part of the query rather than dropped.
            if (!platesNumbers.Any())
            {
                attributeIndicies.Add(1);
                attributeConditions.Add(ArchiveDbDataComparisonTypes.Like);
                platesNumbers.Add("-1");
            }

            rawQueryOptions.AddComparison(attributeIndicies, attributeConditions, platesNumbers);
        }

        if (searchByDirectionPlate)
        {
            var directions = new List<object>();
            var directionsIndicies = new List<int>();
            var directionsConditions = new List<ArchiveDbDataComparisonTypes>();
            // Adds one Like comparison at attribute 16 for each selected direction, in settings
            // order.
            foreach (var direction in settings.DirectionForPlateNumbers)
            {
                directions.Add(direction);
                directionsIndicies.Add(16);
                directionsConditions.Add(ArchiveDbDataComparisonTypes.Like);
            }

            rawQueryOptions.AddComparison(directionsIndicies, directionsConditions, directions);
        }

        return rawQueryOptions;
    }

    List<CarRecord> GetCachedRecords()
    {
        try
        {
            return _carDatabaseProvider.GetCachedCarRecords();
        }
        catch (Exception e)
        {
            // Logs the failure and returns an empty list, so the report continues without car
            // identification.
            PlateRecognitionCommon.Logger.LogException(e, "Failed to get cached records from carDatabaseProvider");
            return new List<CarRecord>();
        }
    }
}
