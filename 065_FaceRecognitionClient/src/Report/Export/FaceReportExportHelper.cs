using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Archiving;
using FaceRecognition.Client.Common;
using FaceRecognition.Events;
using Microsoft.Win32;

namespace FaceRecognition.Client.Report.Export
{
    /// <summary>
    /// Exports the face events that a report's search finds, with the names and groups of the face
    /// database, to a CSV or XLS file that the user picks.
    /// </summary>
    internal class FaceReportExportHelper
    {
        private const int PageSize = 1000;
        private readonly IFaceContext _faceContext;
        private readonly IArchiveEventsReader _archiveEventsReader;
        private string _path;

        public FaceReportExportHelper(IFaceContext faceContext, IArchiveEventsReader archiveEventsReader)
        {
            _faceContext = faceContext;
            _archiveEventsReader = archiveEventsReader;
        }

        /// <summary>Asks for the file; false when the user cancels.</summary>
        public bool ShowFileSaveDialogSynchronously()
        {
            var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv|Excel (*.xls)|*.xls", FileName = "faces.csv" };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }

            _path = dialog.FileName;
            return true;
        }

        public async Task ExportAsync(FaceReportSearchOptions searchOptions, CancellationToken token)
        {
            var log = searchOptions.UnifiedLogEventsSearchParams;
            var records = (await _faceContext.RemoteProvider.GetRecordsAsync()).ToDictionary(r => r.Id);
            var rows = new List<FaceExportResult>();
            for (int offset = 0; ; offset += PageSize)
            {
                token.ThrowIfCancellationRequested();
                var found = await _archiveEventsReader.FindSpecialEventsAsync(new SpecialEventsSearchParams(log.SelectedChannels,
                    FaceReportArchiveProvider.EventId, Gardalor.Util.SelectedItems<Gardalor.RealTimeFrameProviding.EventCategories>.CreateAll(),
                    log.StartTime, log.FinishTime, true, offset, PageSize, null, searchOptions.RawQueryOptions));
                var events = found?.Events ?? new Gardalor.RealTimeFrameProviding.IArchiveEvent[0];
                rows.AddRange(events.Select(e => Row(e, records)));
                if (events.Length < PageSize)
                {
                    break;
                }
            }

            var export = new FaceExportCsvAndXls<FaceExportResult>(rows, false, !log.IsSearchFromBegin);
            if (string.Equals(Path.GetExtension(_path), ".xls", StringComparison.OrdinalIgnoreCase))
            {
                export.ExportXlsToFile(_path);
            }
            else
            {
                export.ExportCsvToFile(_path);
            }
        }

        private FaceExportResult Row(Gardalor.RealTimeFrameProviding.IArchiveEvent archiveEvent, Dictionary<Guid, FaceRecognition.Common.FaceRecord> records)
        {
            var faceEvent = (FaceDetectedNotifyEvent)archiveEvent.RawEvent;
            records.TryGetValue(faceEvent.FaceId, out var person);
            _faceContext.PluginToolSet.ToStringConverter.TryConvertToChannelName(archiveEvent.ChannelId, out string channel);
            return new FaceExportResult
            {
                TimeUtc = faceEvent.EventTime,
                Groups = person != null ? string.Join(", ", person.Groups.Select(g => g.Name)) : string.Empty,
                LastName = person?.LastName ?? string.Empty,
                FirstName = person?.FirstName ?? string.Empty,
                Patronymic = person?.Patronymic ?? string.Empty,
                AdditionalInfo = person?.AdditionalInfo ?? string.Empty,
                Channels = channel ?? archiveEvent.ChannelId.ToString(),
            };
        }
    }
}
