/*
 * Code-behind of the car report export view. It exposes start and close commands and an
 * export-in-progress flag as dependency properties, and keeps the filter settings in a
 * CarReportSettingsVm bound to the settings control. Those settings are turned into search options
 * for ReportExport. Initialize must run before the start command or ResetFilters is used, since it
 * supplies the car context and creates the ReportExport instance. Starting an export collects the
 * search options, asks for a target file, then runs the export behind a wait dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Controls;
using GUISDK.Helpers;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Report.Export;
using Localization;
using Strings = Localization.Strings;

namespace PlateRecognition.Client.Report {
  /// <summary>
  /// Логика взаимодействия для CarReportExport.xaml
  /// </summary>
  partial class CarReportExport {
    /// <summary>
    /// Bindable command that starts an export; assigned in the constructor.
    /// </summary>
    public static readonly DependencyProperty StartExportCommandProperty = DependencyProperty.Register(
      "StartExportCommand", typeof(ICommand), typeof(CarReportExport), new PropertyMetadata(default(ICommand)));

    public ICommand StartExportCommand {
      get => (ICommand)GetValue(StartExportCommandProperty);
      set => SetValue(StartExportCommandProperty, value);
    }

    /// <summary>
    /// Bindable command that closes the hosting window; assigned in the constructor.
    /// </summary>
    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
      "CloseCommand", typeof(ICommand), typeof(CarReportExport), new PropertyMetadata(default(ICommand)));

    public ICommand CloseCommand {
      get => (ICommand)GetValue(CloseCommandProperty);
      set => SetValue(CloseCommandProperty, value);
    }

    /// <summary>
    /// True from the moment a target file is chosen until the wait dialog returns.
    /// </summary>
    public static readonly DependencyProperty IsExportStartedProperty = DependencyProperty.Register(
      "IsExportStarted", typeof(bool), typeof(CarReportExport), new PropertyMetadata(default(bool)));

    public bool IsExportStarted {
      get => (bool)GetValue(IsExportStartedProperty);
      set => SetValue(IsExportStartedProperty, value);
    }

    /// <summary>
    /// Owns the filter values; it is the data context of the CarReportSettings control and is reset
    /// by ResetFilters.
    /// </summary>
    private readonly CarReportSettingsVm _carReportSettingsVm = new CarReportSettingsVm();

    private ReportExport _reportExport;
    private ICarContext _carContext;


    private CancellationToken _cancellationToken;

    public CarReportExport() {
      InitializeComponent();
      StartExportCommand = new RelayCommand(StartExport);
      CloseCommand = new RelayCommand(CloseWindow);
      CarReportSettings.DataContext = _carReportSettingsVm;
    }

    /// <summary>
    /// Closes the McStyledWindow that hosts this view; does nothing if there is no such ancestor.
    /// </summary>
    private void CloseWindow(object o) {
      var wnd = AncestorHelper.FindAncestor<McStyledWindow>(this);
      wnd?.Close();
    }

    private async void StartExport(object o) {
      if (!IsExportStarted) {
        var searchOptions = await GetSearchOptions();
        // If the save dialog is cancelled, the method returns before the flag is set, so nothing
        // is exported.
        if (!_reportExport.ShowFileSaveDialogSynchronously())
          return;

        IsExportStarted = true;
        _cancellationToken = new CancellationToken();
        var task = _reportExport.ExportAsync(searchOptions, _cancellationToken);
        // The wait dialog's work delegate blocks on the export task for at most 60 000 ms.
        using (var watDialog = new WaitDialog(null, Strings.AutoVPRSPlugin.Reports.ExportStarting, host => task.Wait(60000))) {
          watDialog.Run();
        }

        IsExportStarted = false;
      } else {
        _cancellationToken.ThrowIfCancellationRequested();
        IsExportStarted = false;
      }
    }

    /// <summary>
    /// Builds the query from the checked channels and the settings view model, restricted to the
    /// single CarReportArchiveProvider.EventId event type. With the time filter on, the local start
    /// and end are converted to UTC. With it off, the range runs from DateTime.MinValue to the
    /// current UTC time.
    /// </summary>
    private async Task<CarReportSearchOptions> GetSearchOptions() {
      var channelsFilter = CarReportSettings.GrubChannels();

      var dataSourcesQueryOptions = await _carReportSettingsVm.GetQueryOptions();
      var timeSearchParams = new UnifiedLogEventsSearchParams(
        channelsFilter,
        SelectedItems<EventCategories>.CreateNothing(),
        SelectedItemsStrict<Guid>.CreateStrictSelective(new List<Guid>
          {CarReportArchiveProvider.EventId}),
        _carReportSettingsVm.IsUseTimeFilter
          ? _carReportSettingsVm.FilterDateTimeLocalStart.ToUniversalTime()
          : DateTime.MinValue,
        _carReportSettingsVm.IsUseTimeFilter
          ? _carReportSettingsVm.FilterDateTimeLocalEnd.ToUniversalTime()
          : DateTime.UtcNow,
        SelectedItems<EventInitiatorTypes>.CreateNothing(),
        SelectedItems<Guid>.CreateNothing(),
        _carReportSettingsVm.FilterIsUseBackwardOrder,
        0,
        100 + 5,
        null);

      var carReportSearchOptions = new CarReportSearchOptions(dataSourcesQueryOptions, timeSearchParams);

      return carReportSearchOptions;
    }

    /// <summary>
    /// Stores the context for later ResetFilters calls, feeds it to the settings view model and
    /// channel tree, and builds the exporter from the context's archive events reader.
    /// </summary>
    public void Initialize(ICarContext carContext) {
      _carContext = carContext;
      _carReportSettingsVm.Initialize(carContext);
      CarReportSettings.InitializeChannelTree(carContext);
      var archiveEventsReader = carContext.PluginToolSet.ArchiveEventsReader;
      _reportExport = new ReportExport(carContext, archiveEventsReader);
      ResetFilters();
    }

    /// <summary>
    /// Defaults to a time filter covering the last two hours up to now, and rebuilds the channel
    /// tree from the stored car context.
    /// </summary>
    public void ResetFilters() {
      _carReportSettingsVm.IsUseTimeFilter = true;
      _carReportSettingsVm.FilterDateTimeLocalEnd = DateTime.Now;
      _carReportSettingsVm.FilterDateTimeLocalStart = DateTime.Now.AddHours(-2);
      CarReportSettings.InitializeChannelTree(_carContext);
    }
  }
}
