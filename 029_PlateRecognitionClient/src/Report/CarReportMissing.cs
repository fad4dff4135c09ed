using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Archiving;
using Gardalor.Util;
using GUISDK;
using GUISDK.Reports;
using PlateRecognition.Client.Common;

// The plate report's pieces that the repository does not hold, written from their callers (PelraLiaCarReport,
// CarReportExport, ReportExport, CarReportSettingsVm).
namespace PlateRecognition.Client.Report
{
    /// <summary>What a report (or export) searches: the plate events of the log, and the archive's filters on their fields.</summary>
    public class CarReportSearchOptions
    {
        public CarReportSearchOptions(RawQueryOptions rawQueryOptions, UnifiedLogEventsSearchParams unifiedLogEventsSearchParams)
        {
            RawQueryOptions = rawQueryOptions;
            UnifiedLogEventsSearchParams = unifiedLogEventsSearchParams;
        }

        public RawQueryOptions RawQueryOptions { get; }

        public UnifiedLogEventsSearchParams UnifiedLogEventsSearchParams { get; }
    }

    /// <summary>
    /// The fields of the plate event that the report filters on, by their index among the event's saved fields
    /// (PlateRecognizedEvent: the plate text is field 1, the direction field 16, as the scheduled reports read them).
    /// </summary>
    internal enum UnifiedEventFieldTypes
    {
        Number = 1,
        ClassId = 16,
    }

    /// <summary>The report's settings control: the tree of the channels with plate analysts to tick (its filters are CarReportSettingsVm's).</summary>
    internal class CarReportSettings : UserControl
    {
        private readonly ExtendedTree _tree = new ExtendedTree();
        private readonly CheckableChannelTreeBuilder _builder = new CheckableChannelTreeBuilder();

        public CarReportSettings()
        {
            Content = _tree;
        }

        public void InitializeChannelTree(ICarContext carContext)
        {
            var root = carContext.PluginToolSet.ConfigReader.RootSecObjectDescription;
            var channels = CarUtils.GetPluginChannels(root, CarUtils.AnalystCalvaraId)
                .Concat(CarUtils.GetPluginChannels(root, CarUtils.AnalystAutoMarshalId)).ToList();
            _builder.BuildChannelsTree(_tree, root, channels, expandAll: true);
            _builder.SetCheckedChannelsByGuid(channels);
        }

        public SelectedItemsStrict<System.Guid> GrubChannels() => SelectedItemsStrict<System.Guid>.CreateStrictSelective(_builder.GetCheckedChannelsGuids());

        /// <summary>A search needs at least one channel.</summary>
        public bool IsSearchReady(out ReportBuildingException exception)
        {
            exception = _builder.GetCheckedChannelsGuids().Any() ? null : new ReportBuildingException(Localization.Strings.AutoVPRSPlugin.Reports.NoChannelSelected);
            return exception == null;
        }
    }

    /// <summary>The report's result: the plate events found, with their cars, paged from the archive.</summary>
    internal class CarReportPresentation : UserControl
    {
        private readonly ScrollableListView _list = new ScrollableListView();
        private readonly CarReportArchiveProvider _provider;

        public CarReportPresentation(ICarContext carContext)
        {
            _provider = new CarReportArchiveProvider(carContext);
            _list.DisplayMemberPath = "PlateStrWithSpaces";
            Content = _list;
        }

        public void StartSearch(CarReportSearchOptions options)
        {
            Dispatcher.Invoke(() =>
            {
                _provider.SetParams(options.UnifiedLogEventsSearchParams, options.RawQueryOptions);
                _list.StopSearch();
                _list.StartSearch(_provider);
            });
        }
    }
}
