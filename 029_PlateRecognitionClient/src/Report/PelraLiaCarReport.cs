/*
 * Plugs the car plate report into the host reporting framework. Initialize builds one car context
 * and uses it to create the settings view model, the settings control with its channel tree, and
 * the presentation control. When the framework builds the report, CreateReportState gathers the
 * channels and query options from the settings and packs them with the time window into
 * CarReportSearchOptions. BuildReportInBackgroundThread then hands that state to the presentation
 * to start the search. Clearing the filters in the settings view model also triggers a rebuild
 * through BuildReport.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;
using Gardalor.GUI.Reports;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Reports;
using GUISDK.Helpers;
using Localization.Strings;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Report
{
    [ReportLocalizedName("AutoVPRSPlugin.Header")]
    [ReportAttachToPlugin("5E779E1C-6AC9-4561-A004-1F4B11760B31")]
    class PelraLiaCarReport : BasePluginReport<CarReportSearchOptions>
    {
        private CarReportSettings _carReportSettings;
        private CarReportSettingsVm _carReportSettingsVm;
        private CarReportPresentation _carReportPresentation;

        private Gardalor.IPluginClientToolSet _pluginToolSet;

        public override Guid PluginId
        {
            // Same plugin id as in the ReportAttachToPlugin attribute above.
            get { return Guid.Parse("5E779E1C-6AC9-4561-A004-1F4B11760B31"); }
        }

        public override string ButtonReportText
        {
            get { return Localization.Strings.AutoVPRSPlugin.Reports.CarReportButton; }
        }

        public override object GetSettingsControl()
        {
            return _carReportSettings;
        }

        public override object GetPresentationControl()
        {
            return _carReportPresentation;
        }

        public override bool IsAutoBuildReportAtStartup
        {
            get { return true; }
        }

        public override bool IsReportContentScrollDisabled => true;

        /// <summary>Creates the report's settings and result controls over the car database of the plate channels.</summary>
        public override void Initialize(IPluginClientToolSet pluginClientToolSet, Gardalor.GUI.Reports.IPluginReportSettings pluginReportSettings,
            Gardalor.GUI.IFullScreenController fullScreenController)
        {
            base.Initialize(pluginClientToolSet, pluginReportSettings, fullScreenController);
            _pluginToolSet = pluginClientToolSet;
            // The car context is created with Guid.Empty and shared by the settings and the
            // presentation.
            var carContext = Client.Common.CarContext.Create(pluginClientToolSet, Guid.Empty);
            _carReportSettingsVm = new CarReportSettingsVm();
            _carReportSettingsVm.Initialize(carContext);
            // Clearing the filters in the settings rebuilds the report right away.
            _carReportSettingsVm.ShouldStartBuildReport += CarReportSettingsVmOnShouldStartBuildReport;
            _carReportSettings = new CarReportSettings { DataContext = _carReportSettingsVm };
            // The channel tree is filled from the same car context after the settings control gets
            // its DataContext.
            _carReportSettings.InitializeChannelTree(carContext);
            _carReportPresentation = new CarReportPresentation(carContext);
        }
        
        void CarReportSettingsVmOnShouldStartBuildReport()
        {
            BuildReport();
        }

        /// <summary>
        /// The report counts as invalid exactly when the settings control says the search is not
        /// ready, and it supplies the exception.
        /// </summary>
        protected override bool IsInvalidInputParams(out ReportBuildingException exception)
        {
            return !_carReportSettings.IsSearchReady(out exception);
        }

        protected override CarReportSearchOptions CreateReportState()
        {
            // The channel selection comes from the settings control's tree.
            var selectedChannels = _carReportSettings.GrubChannels();

            RawQueryOptions queryOptions = null;
            // GetQueryOptions runs on a thread-pool task, and this method blocks until it
            // finishes, so CreateReportState can stay synchronous.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    queryOptions = _carReportSettingsVm.GetQueryOptions().Result;
                }
                catch (Exception e)
                {
                    PlateRecognitionCommon.Logger.LogException(e, "CreateReportState");
                    // Any failure falls back to empty query options, so the report runs with no
                    // car filters rather than failing.
                    queryOptions = new RawQueryOptions();
                }
            }).Wait();

            // The search is limited to the plate report's special event id.
            var guids = SelectedItemsStrict<Guid>.CreateStrictSelective(new List<Guid> { CarReportArchiveProvider.EventId });

            var logEventsSearchParams = new UnifiedLogEventsSearchParams(
                selectedChannels,
                SelectedItems<EventCategories>.CreateNothing(),
                guids,
                _carReportSettingsVm.IsUseTimeFilter ? _carReportSettingsVm.FilterDateTimeLocalStart.ToUniversalTime() : DateTime.MinValue,
                _carReportSettingsVm.IsUseTimeFilter ? _carReportSettingsVm.FilterDateTimeLocalEnd.ToUniversalTime() : DateTime.UtcNow,
                SelectedItems<EventInitiatorTypes>.CreateNothing(), SelectedItems<Guid>.CreateNothing(),
                _carReportSettingsVm.FilterIsUseBackwardOrder, offset: 0, limit: 105, comment: null);

            // The query options travel with the log search parameters;
            // CarReportArchiveProvider.SetParams takes this same pair.
            var plateRecognizedEventsSearchParams = new CarReportSearchOptions(queryOptions, logEventsSearchParams);

            return plateRecognizedEventsSearchParams;
        }

        protected override void BuildReportInBackgroundThread(CarReportSearchOptions pluginCarReportState, IReportBuildingContext reportBuildingContext)
        {
            // The presentation does the actual searching; this only passes it the state built by
            // CreateReportState.
            _carReportPresentation.StartSearch(pluginCarReportState);
        }
    }
}
