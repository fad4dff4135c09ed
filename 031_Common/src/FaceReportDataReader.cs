/*
 * Gathers one channel's face-detection events for a scheduled report period and enriches them from
 * the face database. ReadDataAsync casts the settings and calls GetFaceDetectedEventsAsync. That
 * method loads the face records from the report source on a long-running task and derives archive
 * query options from the settings and records. It then searches the archive for matching special
 * events in the period and copies names, extra info and group names from each event's matching
 * record onto the event. The cancellation token is checked only between these steps, not during
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.Util;
using FaceRecognition;
using FaceRecognition.Common;
using FaceRecognition.Events;
using FaceRecognition.Settings;

internal class FaceReportDataReader
{
    private readonly FaceRecognitionReportSource _reportSource;
    private readonly IArchiveEventsReader _archiveEventsReader;
    private readonly Guid _channelId;

    public IArchiveEventsReader ArchiveEventsReader
    {
        get
        {
            return _archiveEventsReader;
        }
    }

    public Guid ChannelId
    {
        get
        {
            return _channelId;
        }
    }

    public FaceReportDataReader(
        IArchiveEventsReader archiveEventsReader,
        FaceRecognitionReportSource reportSource,
        Guid channelId)
    {
        _reportSource = reportSource;
        _archiveEventsReader = archiveEventsReader;
        _channelId = channelId;
    }

    public async Task<ReportData> ReadDataAsync(IScheduledReportSettings settings, CancellationToken token)
    {
        // Throws InvalidCastException if the settings are not
        // FaceRecognitionScheduledReportSettings.
        var reportSettings = (FaceRecognitionScheduledReportSettings)settings;
        var events = await GetFaceDetectedEventsAsync(reportSettings, token);

        return new ReportData(ChannelId, events);
    }

    private async Task<List<FaceDetectedNotifyEvent>> GetFaceDetectedEventsAsync(
        FaceRecognitionScheduledReportSettings settings,
        CancellationToken token)
    {
        var startTimeUTC = settings.Period.StartTimeUtc;
        var endTimeUTC = settings.Period.EndTimeUtc;
        var getfaceDetectedNotifyEvents = new List<FaceDetectedNotifyEvent>();
        token.ThrowIfCancellationRequested();

        // пиковая нагрузка по работе с базой данных
        var result = new Task<List<FaceRecord>>(GetFaces, TaskCreationOptions.LongRunning);
        // LongRunning hints the scheduler to give the database read its own thread; the task does
        // not take the token, so cancellation is only noticed after it completes.
        result.Start();
        var faceRecords = await result;
        var queryOptions = GetQueryOptions(settings, faceRecords);

        token.ThrowIfCancellationRequested();

        // пиковая нагрузка по работе с файловой системой
        var searchResultAll = await ArchiveEventsReader.FindSpecialEventsAsync(
            new SpecialEventsSearchParams(
                SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { ChannelId }),
                new Guid("427F1CC3-2C2F-4F50-8865-56AE99C3610D"),
                SelectedItems<EventCategories>.CreateAll(),
                startTimeUTC,
                endTimeUTC,
                true,
                0,
                10000,
                null,
                queryOptions));

        token.ThrowIfCancellationRequested();

        // A null Events array gives zero iterations and an empty list; each raw event is cast to
        // FaceDetectedNotifyEvent, which throws if the archive returns another type.
        for (int i = 0; i < (searchResultAll.Events?.Length ?? 0); ++i)
        {
            var faceDetectedEvent = (FaceDetectedNotifyEvent)searchResultAll.Events[i].RawEvent;
            getfaceDetectedNotifyEvents.Add(faceDetectedEvent);
        }

        FillFaceDetectedInformation(getfaceDetectedNotifyEvents, faceRecords);

        return getfaceDetectedNotifyEvents;
    }

    private void FillFaceDetectedInformation(
        IEnumerable<FaceDetectedNotifyEvent> faceDetectedEvents,
        List<FaceRecord> faceRecords)
    {
        foreach (var detectedEvent in faceDetectedEvents)
        {
            // Linear search per event; static Equals accepts a null FaceId, and an event with no
            // matching record gets null.
            var faceRecord = faceRecords.FirstOrDefault(r => Equals(r.Id, detectedEvent.FaceId));
            FillFaceDetectedInformation(detectedEvent, faceRecord);
        }
    }

    private static void FillFaceDetectedInformation(FaceDetectedNotifyEvent faceDetectedEvent, FaceRecord faceRecord)
    {
        // Unmatched events are only marked as not identified; their name, info and group fields
        // are left unchanged.
        if (faceRecord == null)
        {
            faceDetectedEvent.IsIdentified = false;
            return;
        }

        faceDetectedEvent.AdditionalInfo = faceRecord.AdditionalInfo;
        faceDetectedEvent.FirstName = faceRecord.FirstName;
        faceDetectedEvent.LastName = faceRecord.LastName;
        faceDetectedEvent.Patronymic = faceRecord.Patronymic;
        faceDetectedEvent.Groups = GetGroupNamesString(faceRecord.Groups);
    }

    private static string GetGroupNamesString(IReadOnlyList<FaceGroup> groups)
    {
        var result = string.Empty;
        // Names are joined with a comma and space: groups A and B give "A, B"; an empty list gives
        // an empty string.
        for (int i = 0; i < groups.Count; i++)
        {
            if (i != 0)
            {
                result += ", ";
            }

            result += groups[i].Name;
        }

        return result;
    }

    private static RawQueryOptions GetQueryOptions(FaceRecognitionScheduledReportSettings settings, List<FaceRecord> faceRecords)
    {
        // Without the recognized-only option, default RawQueryOptions are returned and the face
        // records are not used.
        if (!settings.ShowOnlyRecognizedFaces)
        {
            return new RawQueryOptions();
        }

        var tempFaceRecords = new List<FaceRecord>();
        // Records are handed to the helper only when groups are selected; otherwise it receives an
        // empty list.
        if (settings.Groups.Any())
        {
            try
            {
                tempFaceRecords.AddRange(faceRecords);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "ReportSettings-GetQueryOptions");
            }
        }

        return QueryOptionsHelper.GetQueryOptions(settings.Groups, string.Empty, string.Empty, string.Empty, tempFaceRecords);
    }

    /// <summary>
    /// Runs on the long-running task started in GetFaceDetectedEventsAsync and returns the report
    /// source's list as is.
    /// </summary>
    private List<FaceRecord> GetFaces()
    {
        return _reportSource.GetRecords();
    }
}
