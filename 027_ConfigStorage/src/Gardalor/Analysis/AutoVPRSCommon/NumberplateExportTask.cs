using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AutoVPRSPlugin;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using Gardalor.Util;
using PlateRecognition;
using PlateRecognition.Common;
using PlateRecognition.Export;

namespace Gardalor.Analysis.AutoVPRSCommon
{
    /// <summary>
    /// The export of one channel's plate events of a time range, oldest first, each joined with its car's owner:
    /// the plug-ins' export (AutoVPRSExportHelper) over the server's archive of events (ArchiveEventsReaderFactory) and the
    /// car database that the plate plug-ins' general settings name, opened as their analysts open it. Execute runs it on
    /// the calling thread and hands each row to the result callback; every checkIntervalMs it asks the two stop
    /// conditions, and stops after the current rows when one holds; the finished callback runs at the end in any case.
    /// </summary>
    internal class NumberplateExportTask
    {
        /// <summary>The plate event (PlateRecognizedEvent) of the plate plug-ins.</summary>
        public static readonly Guid NumberplateEventDescriptionId = AutoVPRSExportHelper.PlateRecognitionEventGuid;

        private static readonly IMcLogger ExportLog = Logger.CreateLogger("AutoVprsExport");

        private readonly Guid _serverId;
        private readonly Guid _channelId;
        private readonly DateTime _startTime;
        private readonly DateTime _finishTime;
        private readonly int _checkIntervalMs;
        private readonly Action<AutoVPRSExportResult> _resultCallback;
        private readonly Func<bool> _isCancelled;
        private readonly Func<bool> _isStopped;
        private readonly Action _exportFinished;

        public NumberplateExportTask(Guid serverId, Guid channelId, DateTime startTime, DateTime finishTime, int checkIntervalMs,
            Action<AutoVPRSExportResult> resultCallback, Func<bool> isCancelled, Func<bool> isStopped, Action exportFinished)
        {
            _serverId = serverId;
            _channelId = channelId;
            _startTime = startTime;
            _finishTime = finishTime;
            _checkIntervalMs = checkIntervalMs;
            _resultCallback = resultCallback;
            _isCancelled = isCancelled;
            _isStopped = isStopped;
            _exportFinished = exportFinished;
        }

        /// <summary>Runs the export; what the callbacks throw (the client gone) comes out of it.</summary>
        public void Execute()
        {
            ExportLog.LogInfo("Export of the plates of channel " + _channelId + " on server " + _serverId + ", " + _startTime.ToString("o") + " - " + _finishTime.ToString("o"));
            var configReader = (IPluginsConfigReader)ServicesProvider.Instance.GetService(typeof(IPluginsConfigReader));
            var reader = ((ArchiveEventsReaderFactory)ServicesProvider.Instance.GetService(typeof(ArchiveEventsReaderFactory))).GetArchiveEventsReader();
            using (var cancellation = new CancellationTokenSource())
            {
                var export = new AutoVPRSExportHelper(new ExportToolSet(configReader, reader), reader, GetCarRecords(configReader),
                    SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { _channelId }), _startTime, _finishTime, new RawQueryOptions(),
                    _resultCallback, _exportFinished, cancellation.Token).ExportAsync();
                while (!((IAsyncResult)export).AsyncWaitHandle.WaitOne(_checkIntervalMs))
                {
                    if (_isCancelled() || _isStopped())
                        cancellation.Cancel();
                }
                export.GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// The cars of the car database of the plug-ins' general settings (the first plate engine that has them); when the
        /// database fails the rows go without owners.
        /// </summary>
        private static List<CarRecord> GetCarRecords(IPluginsConfigReader configReader)
        {
            var general = PlateRecognitionCommon.RecognitionEnginesIds.Select(id => configReader.FindGeneralPluginSettings(id) as AutoVPRSPlugin.GeneralSettings)
                .FirstOrDefault(settings => settings != null) ?? new AutoVPRSPlugin.GeneralSettings();
            try
            {
                return new CarDatabaseProvider(general, Path.Combine(EngineLibraryPaths.EngineConfigurationPath, "cars.fdb")).GetCachedCarRecords();
            }
            catch (Exception e)
            {
                ExportLog.LogException(e, "The car database could not be read; the plates are exported without their owners");
                return new List<CarRecord>();
            }
        }

        /// <summary>The plug-ins' tools that the export uses on the server: the configuration as the plug-ins read it and the archive of events.</summary>
        private class ExportToolSet : IPluginClientToolSet
        {
            public ExportToolSet(IPluginsConfigReader configReader, IArchiveEventsReader archiveEventsReader)
            {
                ConfigReader = configReader;
                ArchiveEventsReader = archiveEventsReader;
            }

            public bool CanAccessEditingAnalystPluginsInClient => false;

            public IPluginsConfigReader ConfigReader { get; }

            public IArchiveEventsReader ArchiveEventsReader { get; }

            public IToStringConverter ToStringConverter => null;

            public IImageResizer ImageResizer => null;

            public IGuiScreensInteractionController InteractionController => null;

            public Dictionary<Guid, object> SendChannelsCommand(Guid pluginId, List<Guid> channelsId, object cmdObj) => throw new NotSupportedException();

            public void SetEventsHandler(Guid subscrId, Guid channelId, EventsHandler eventsHandler) => throw new NotSupportedException();
        }
    }

    /// <summary>The forms of the times in the export.</summary>
    internal static class ExportTimeFormats
    {
        public const string NormalDateTimeFormat = "dd.MM.yyyy HH:mm:ss.fff";
    }
}
