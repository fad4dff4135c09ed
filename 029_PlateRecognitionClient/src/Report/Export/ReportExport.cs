using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Gardalor.Archiving;
using AutoVPRSPlugin;
using Localization.Strings.AutoVPRSPlugin;
using Microsoft.Win32;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;
using PlateRecognition.Export;

namespace PlateRecognition.Client.Report.Export
{
    internal class ReportExport
    {
        private readonly ICarContext _carContext;
        private readonly List<AutoVPRSExportResult> _resultsList = new List<AutoVPRSExportResult>();
        private readonly IArchiveEventsReader _archiveEventsReader;

        private string _fullPathFileName;
        private bool _exportToCsv;
        private bool _exportInBackwardOrder;

        internal ReportExport(ICarContext carContext, IArchiveEventsReader archiveEventsReader)
        {
            _carContext = carContext;
            _archiveEventsReader = archiveEventsReader;

            _fullPathFileName = string.Empty;
            _exportToCsv = false;
        }

        internal bool ShowFileSaveDialogSynchronously()
        {
            try
            {
                var fileName =
                    $"{ExportControlMain.Sheet}_{DateTime.UtcNow.ToString(format: "dd-MM-yy_HH-mm-ss")}";
                var openFileDialog = new SaveFileDialog
                {
                    CheckPathExists = true,
                    OverwritePrompt = true,
                    Title = ExportControlMain.BStartExport,
                    FileName = fileName,
                    Filter = ExportControlMain.ExportType
                };

                var showDialogResult = openFileDialog.ShowDialog();
                if (showDialogResult != true)
                    return false;

                _fullPathFileName = openFileDialog.FileName;
                _exportToCsv = openFileDialog.FilterIndex == 1;

                return true;
            }
            catch (Exception ex)
            {
                var errorMessage = ExportControlMain.ErrorMsg;
                PlateRecognitionCommon.Logger.LogException(ex, errorMessage);
                return false;
            }

        }

        internal async Task ExportAsync(CarReportSearchOptions carReportSearchOptions, CancellationToken cancellationToken)
        {
            try
            {
                if (string.IsNullOrEmpty(_fullPathFileName))
                {
                    return;
                }

                var allCarRecords = await _carContext.RemoteProvider.GetRecordsAsync();
                var allCarRecordsCopy = allCarRecords;
                
                _resultsList.Clear();

                var unifiedLogEventsSearchParams = carReportSearchOptions.UnifiedLogEventsSearchParams;
                _exportInBackwardOrder = !unifiedLogEventsSearchParams.IsSearchFromBegin;

                await new AutoVPRSExportHelper(
                    _carContext.PluginToolSet,
                    _archiveEventsReader,
                    allCarRecordsCopy,
                    unifiedLogEventsSearchParams.SelectedChannels,
                    unifiedLogEventsSearchParams.StartTime,
                    unifiedLogEventsSearchParams.FinishTime,
                    carReportSearchOptions.RawQueryOptions,
                    OnNewResultItem,
                    OnExportFinished,
                    cancellationToken).ExportAsync();
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "Car->ExportAsync");
                if (!cancellationToken.IsCancellationRequested)
                    MessageBox.Show(ExportControlMain.ErrorMsg);
            }
        }
        private void OnNewResultItem(AutoVPRSExportResult autoVprsExportResult)
        {
            _resultsList.Add(autoVprsExportResult);
        }
        private void OnExportFinished()
        {
            var export = new AutoVPRSExportCsvAndXls<AutoVPRSExportResult>(_resultsList, false, _exportInBackwardOrder);

            if (_exportToCsv)
            {
                export.ExportCsvToFile(_fullPathFileName);
            }
            else
            {
                export.ExportXlsToFile(_fullPathFileName);
            }
        }
    }
}
