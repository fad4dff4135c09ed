/*
 * Builds a heat-map report for the channels checked in a tree, over a window made of a start and
 * end date plus separate hour and minute limits. Initialize creates the settings and presentation
 * views and their view models and fills the channel tree. The base report then calls
 * IsInvalidInputParams, CreateReportState and BuildReportInBackgroundThread. The build applies the
 * parameters to one main generator and also rebuilds a list of per-time-slice generators. That
 * list and its lock are handed to the presentation view model, so rebuilding, disposal and the
 * view model's own reads all synchronize on the same object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using Localization;
using GUISDK;
using GUISDK.Reports;
using Strings = Localization.Strings;

#nullable disable
namespace HeatMaps.GUI.Report
{
  [ReportAttachToPlugin("EDF48EE0-78B0-45C0-93A0-98E739996124")]
  [ReportLocalizedName("Plugins.HeatMaps.GUI.Report.ShortName")]
  public class HeatMapsReport : BasePluginReport<CameraFieldOfViewPictureParameters>
  {
    /// <summary>
    /// Passed unchanged into the main generator and into every per-slice generator.
    /// </summary>
    private readonly HeatMapOptions _archiveIntervalsReceiver;
    /// <summary>
    /// Rebuilt by FillChannelList and read through CheckedChannels, so it reflects the tree only as
    /// of the last state creation.
    /// </summary>
    private readonly List<IChannelDescription> _channelDescriptions = new List<IChannelDescription>();
    /// <summary>
    /// Guards _dynamicPicturesGenerators; the same instance is given to the presentation view model
    /// so both sides lock on it.
    /// </summary>
    private readonly object _dynamicPicturesGeneratorsLock;
    private readonly CheckableChannelTreeBuilder _channelsTreeBuilder;
    private readonly Guid _analystId;
    /// <summary>
    /// Set by CreateReportState; a null value there stops state creation.
    /// </summary>
    private HeatMapParameters _lastHeatMapRequest;
    private Gardalor.IPluginClientToolSet _clientToolSet;
    private IHeatMapGenerator _picturesGenerator;
    /// <summary>
    /// Each tuple pairs a generator for one time slice with that slice's display label.
    /// </summary>
    private List<System.Tuple<IHeatMapGenerator, string>> _dynamicPicturesGenerators;
    private HeatMapsReportSettingsViewModel _heatMapsReportSettingsViewModel;
    private HeatMapsReportPresentationViewModel _heatMapsReportPresentationViewModel;
    private HeatMapsReportView _heatMapsReportPresentation;
    private HeatMapsReportSettingsView _heatMapsReportSettings;

    public override bool IsReportContentScrollDisabled => true;

    public override Guid PluginId => new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");

    public HeatMapsReport(HeatMapOptions archiveIntervalsReceiver)
    {
      this._archiveIntervalsReceiver = archiveIntervalsReceiver;
      // Uses the same identifier as PluginId; InitializeChannelTree marks only channels whose
      // AttachedAnalysts contain it.
      this._analystId = new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124");
      this._channelsTreeBuilder = new CheckableChannelTreeBuilder();
      this._dynamicPicturesGeneratorsLock = new object();
    }

    /// <summary>
    /// Both controls are null until Initialize has run.
    /// </summary>
    public override object GetSettingsControl() => (object) this._heatMapsReportSettings;

    public override object GetPresentationControl() => (object) this._heatMapsReportPresentation;

    public override void Initialize(
      Gardalor.IPluginClientToolSet pluginToolSet,
      IPluginReportSettings pluginReportSettings,
      Gardalor.GUI.IFullScreenController reportFullScreenController)
    {
      this._clientToolSet = pluginToolSet;
      this._picturesGenerator = new HeatMapGeneratorWrapper(this._clientToolSet.ArchiveEventsReader, this._clientToolSet.ConfigReader, this._archiveIntervalsReceiver);
      this._dynamicPicturesGenerators = new List<System.Tuple<IHeatMapGenerator, string>>();
      this._heatMapsReportPresentationViewModel = new HeatMapsReportPresentationViewModel(this._picturesGenerator, this._dynamicPicturesGenerators, this._clientToolSet.ConfigReader, this._dynamicPicturesGeneratorsLock);
      // The presentation view must exist before the subscription below, because its
      // OnSettingsChanged is the handler.
      this._heatMapsReportPresentation = new HeatMapsReportView(this._heatMapsReportPresentationViewModel);
      this._heatMapsReportSettingsViewModel = new HeatMapsReportSettingsViewModel(this._clientToolSet);
      this._heatMapsReportSettingsViewModel.SettingsWasChanged += new System.Action<HeatMapsReportSettingsViewModel>(this._heatMapsReportPresentation.OnSettingsChanged);
      // Every settings change runs both handlers, so the map time step is hidden whenever the
      // settings move.
      this._heatMapsReportSettingsViewModel.SettingsWasChanged += new System.Action<HeatMapsReportSettingsViewModel>(this.HideMapTimeStep);
      this._heatMapsReportPresentationViewModel.ShowInfoRequested += new System.Action<string>(this.ShowInfoMessage);
      // The settings view must exist before InitializeChannelTree, which builds into its
      // ChannelTree.
      this._heatMapsReportSettings = new HeatMapsReportSettingsView(this._heatMapsReportSettingsViewModel);
      ISecObjectDescription rootSecObjectDescription = this._clientToolSet.ConfigReader.RootSecObjectDescription;
      this.InitializeChannelTree(rootSecObjectDescription);
    }

    public override void Dispose()
    {
      base.Dispose();
      this._picturesGenerator?.Dispose();
      this._channelsTreeBuilder?.Dispose();
      // A null list means Initialize never ran, so there are no slice generators to dispose.
      lock (this._dynamicPicturesGeneratorsLock)
      {
        if (this._dynamicPicturesGenerators == null)
          return;
        foreach (System.Tuple<IHeatMapGenerator, string> dynamicPicturesGenerator in this._dynamicPicturesGenerators)
          dynamicPicturesGenerator?.Item1?.Dispose();
        this._dynamicPicturesGenerators.Clear();
      }
    }

    protected override bool IsInvalidInputParams(out ReportBuildingException exception)
    {
      // An empty selection is reported first, even when the times are also wrong.
      bool noChannelsChecked = this._channelsTreeBuilder.GetCheckedChannelsGuids().Count == 0;
      bool startDateAfterEndDate = this._heatMapsReportSettingsViewModel.StartPeriod.Date > this._heatMapsReportSettingsViewModel.EndPeriod.Date;
      // Times are compared as minutes since midnight, apart from the dates: 09:30 is 570 and 08:45
      // is 525, so that pair is rejected even when the end date is days later.
      bool startTimeAfterEndTime = this._heatMapsReportSettingsViewModel.TimeMinHours * 60 + this._heatMapsReportSettingsViewModel.TimeMinMinutes > this._heatMapsReportSettingsViewModel.TimeMaxHours * 60 + this._heatMapsReportSettingsViewModel.TimeMaxMinutes;
      if (noChannelsChecked)
      {
        exception = new ReportBuildingException(Localization.LocalizationManager.Instance.Translate("GUI.Report.MessageNoZones"));
        return true;
      }
      if (!(startDateAfterEndDate | startTimeAfterEndTime))
      {
        exception = null;
        return false;
      }
      exception = new ReportBuildingException(Localization.LocalizationManager.Instance.Translate("GUI.Report.MessageWrongTime"));
      return true;
    }

    protected override CameraFieldOfViewPictureParameters CreateReportState()
    {
      // Must run first, because CheckedChannels below reads the list it fills.
      this.FillChannelList();
      Guid currentDisplayedChannel = this._heatMapsReportPresentationViewModel.CurrentDisplayedChannel;
      // Writes the composed values back into the settings view model, so its dates now carry the
      // hour and minute limits, with seconds set to zero.
      this._heatMapsReportSettingsViewModel.StartPeriod = new DateTime(this._heatMapsReportSettingsViewModel.StartPeriod.Year, this._heatMapsReportSettingsViewModel.StartPeriod.Month, this._heatMapsReportSettingsViewModel.StartPeriod.Day, this._heatMapsReportSettingsViewModel.TimeMinHours, this._heatMapsReportSettingsViewModel.TimeMinMinutes, 0);
      this._heatMapsReportSettingsViewModel.EndPeriod = new DateTime(this._heatMapsReportSettingsViewModel.EndPeriod.Year, this._heatMapsReportSettingsViewModel.EndPeriod.Month, this._heatMapsReportSettingsViewModel.EndPeriod.Day, this._heatMapsReportSettingsViewModel.TimeMaxHours, this._heatMapsReportSettingsViewModel.TimeMaxMinutes, 0);
      // The composed DateTime has unspecified Kind, which ToUniversalTime treats as local time.
      DateTime startPeriod = this._heatMapsReportSettingsViewModel.StartPeriod.ToUniversalTime();
      DateTime endPeriod = this._heatMapsReportSettingsViewModel.EndPeriod.ToUniversalTime();
      this._lastHeatMapRequest = this._heatMapsReportSettingsViewModel.FillRequest(currentDisplayedChannel, this.CheckedChannels, startPeriod, endPeriod);
      if (this._lastHeatMapRequest == null)
        return null;
      System.Drawing.Size reportSize = this._heatMapsReportSettingsViewModel.ReportSize;
      HeatMapImageGenerator hmImageGenerator = this._heatMapsReportSettingsViewModel.HmImageGenerator;
      return this._heatMapsReportSettingsViewModel.GetHeatMapReportMultiChannelSettings(this.CheckedChannels, this._lastHeatMapRequest, reportSize, hmImageGenerator);
    }

    /// <summary>
    /// Called only under _dynamicPicturesGeneratorsLock. The default step and format are replaced
    /// in both branches below.
    /// </summary>
    private void GenerateDynamicBitmaps(CameraFieldOfViewPictureParameters setting)
    {
      TimeSpan step = TimeSpan.FromMinutes(60.0);
      string format = "";
      foreach (System.Tuple<IHeatMapGenerator, string> dynamicPicturesGenerator in this._dynamicPicturesGenerators)
        dynamicPicturesGenerator?.Item1?.Dispose();
      this._dynamicPicturesGenerators.Clear();
      // A range of two hours or less leaves the list empty, because the old generators are already
      // cleared.
      TimeSpan range = setting.Query.ToTime - setting.Query.FromTime;
      DateTime firstSliceStart;
      // Above two days the slices are daily and aligned to local midnight. For a range from day 1
      // at 15:00 to day 4 at 15:00, the slices end at midnight on days 2, 3 and 4. That gives
      // three slices, the first one also covering hours before FromTime.
      if (range > TimeSpan.FromDays(2.0))
      {
        step = TimeSpan.FromHours(24.0);
        DateTime localTime = setting.Query.FromTime.ToLocalTime();
        firstSliceStart = new DateTime(localTime.Year, localTime.Month, localTime.Day).ToUniversalTime();
        format = "dd-MM";
      }
      else
      {
        // Between two hours and two days the slices are hourly, starting exactly at FromTime and
        // labelled in the short time pattern.
        if (!(range > TimeSpan.FromHours(2.0)))
          return;
        step = TimeSpan.FromMinutes(60.0);
        firstSliceStart = setting.Query.FromTime;
        format = "t";
      }
      DateTime sliceEnd = firstSliceStart + step;
      // The one-minute tolerance keeps a slice ending exactly at ToTime. For 08:00 to 12:00 the
      // slices end at 09, 10, 11 and 12. For 08:00 to 11:30 they stop at 11, so a trailing part
      // slice gets no generator.
      while (sliceEnd <= setting.Query.ToTime.AddMinutes(1.0))
      {
        CameraFieldOfViewPictureParameters sliceSettings = new CameraFieldOfViewPictureParameters(setting);
        sliceSettings.Query.FromTime = sliceEnd - step;
        sliceSettings.Query.ToTime = sliceEnd;
        IHeatMapGenerator self = new HeatMapGeneratorWrapper(this._clientToolSet.ArchiveEventsReader, this._clientToolSet.ConfigReader, this._archiveIntervalsReceiver);
        self.ApplyParameters(sliceSettings);
        // The label is the slice end in local time.
        this._dynamicPicturesGenerators.Add(new System.Tuple<IHeatMapGenerator, string>(self, sliceSettings.Query.ToTime.ToLocalTime().ToString(format)));
        sliceEnd += step;
      }
    }

    protected override void BuildReportInBackgroundThread(
      CameraFieldOfViewPictureParameters setting,
      IReportBuildingContext reportBuildingContext)
    {
      // Runs off the UI thread. The main generator gets the parameters before the slice generators
      // are rebuilt, and GetCameraEnabledMap is read only afterwards.
      this._picturesGenerator.ApplyParameters(setting);
      lock (this._dynamicPicturesGeneratorsLock)
        this.GenerateDynamicBitmaps(setting);
      this._heatMapsReportPresentationViewModel.ClearPreviousReport();
      Dictionary<Guid, bool> successfulChannels = this._picturesGenerator.GetCameraEnabledMap();
      // If EnableButtonsAndShowBitmap throws for missing data, RaiseSuccesCompletedSync is not
      // reached.
      reportBuildingContext.InvokeUiSync((System.Action) (() =>
      {
        this.EnableButtonsAndShowBitmap(successfulChannels, setting);
        this.RaiseSuccesCompletedSync();
      }));
    }

    private void InitializeChannelTree(ISecObjectDescription rootSecObjectDescription)
    {
      // The tree is built from the whole hierarchy under the root, while the analyst list passed
      // to BuildChannelsTree holds only channels carrying _analystId.
      List<IChannelDescription> channels = rootSecObjectDescription.GetAllChildrenChannelDescriptions();
      List<Guid> analystChannelsGuids = new List<Guid>();
      foreach (IChannelDescription channelDescription in channels)
      {
        if (channelDescription.AttachedAnalysts.Contains(this._analystId))
        {
          Guid id = ((ISecObjectOrChanelDescription) channelDescription).Id;
          analystChannelsGuids.Add(id);
        }
      }
      this._channelsTreeBuilder.BuildChannelsTree(this._heatMapsReportSettings.ChannelTree, rootSecObjectDescription, (ICollection<Guid>) analystChannelsGuids, false);
      // Starts with nothing checked, so a report cannot be built until the user checks a channel.
      this._channelsTreeBuilder.SetCheckedChannelsByGuid((ICollection<Guid>) new List<Guid>());
      this._channelsTreeBuilder.ExpandAllTree(true);
    }

    private void FillChannelList()
    {
      this._channelDescriptions.Clear();
      foreach (CheckableChannelTreeViewModel checkedChannel in this._channelsTreeBuilder.GetCheckedChannels((List<TreeItemType>) null))
      {
        // Tree items whose description is not a channel, such as grouping objects, are dropped.
        if ((object) checkedChannel.Description is IChannelDescription channelDescription)
          this._channelDescriptions.Add(channelDescription);
      }
    }

    /// <summary>
    /// Builds a new list of ids on every access.
    /// </summary>
    private List<Guid> CheckedChannels => this._channelDescriptions.Select<IChannelDescription, Guid>((Func<IChannelDescription, Guid>) (channelDescription => ((ISecObjectOrChanelDescription) channelDescription).Id)).ToList<Guid>();

    /// <summary>
    /// The preview is refreshed and the save actions are enabled before any exception, so partial
    /// results stay visible.
    /// </summary>
    private void EnableButtonsAndShowBitmap(
      Dictionary<Guid, bool> successfulChannels,
      CameraFieldOfViewPictureParameters settings)
    {
      List<Guid> channelsWithoutData = successfulChannels.Where<KeyValuePair<Guid, bool>>((Func<KeyValuePair<Guid, bool>, bool>) (chResult => !chResult.Value)).Select<KeyValuePair<Guid, bool>, Guid>((Func<KeyValuePair<Guid, bool>, Guid>) (chResult => chResult.Key)).ToList<Guid>();
      bool allChannelsHaveData = channelsWithoutData.Count == 0;
      // An empty map also counts as no data: 0 equals 0, and this test is checked before
      // allChannelsHaveData.
      bool noChannelHasData = channelsWithoutData.Count == successfulChannels.Count;
      this._heatMapsReportPresentationViewModel.ChannelsToPreview = this.CheckedChannels;
      this._heatMapsReportPresentationViewModel.CheckedChannels = this.CheckedChannels;
      this._heatMapsReportPresentationViewModel.ReportSettings = new CameraFieldOfViewPictureParameters(settings);
      this._heatMapsReportPresentationViewModel.RefreshPreview();
      this._heatMapsReportPresentation.ShowHeatMap();
      this._heatMapsReportPresentationViewModel.BtnSaveJpgIsEnabled = true;
      this._heatMapsReportPresentationViewModel.IsSaveHeatMapsOnPlanEnabled = true;
      this._heatMapsReportSettingsViewModel.IsRequestUpdated = false;
      this._heatMapsReportSettingsViewModel.IsColorLegendTypeChanged = false;
      if (noChannelHasData)
        throw new ReportBuildingException(Strings.Plugins.HeatMaps.NoData);
      if (allChannelsHaveData)
        return;
      // With {A: true, B: false, C: false} the message becomes the no-data text, then ": ", then
      // the names of B and C separated by a comma.
      string message = Strings.Plugins.HeatMaps.NoData + ": ";
      for (int index = 0; index < channelsWithoutData.Count; ++index)
      {
        message += this.GetChannelName(channelsWithoutData[index]);
        if (index < channelsWithoutData.Count - 1)
          message += ", ";
      }
      throw new ReportBuildingException(message);
    }

    private string GetChannelName(Guid id)
    {
      // Searches linearly from the root on each call, and returns an empty name when no channel
      // has the id.
      foreach (ISecObjectOrChanelDescription child in this._clientToolSet.ConfigReader.RootSecObjectDescription.GetAllChildrenChannelDescriptions())
      {
        if (child.Id == id)
          return child.Name;
      }
      return string.Empty;
    }

    private void HideMapTimeStep(HeatMapsReportSettingsViewModel settingsViewModel)
    {
      // The argument is ignored; every settings change simply hides the time step.
      this._heatMapsReportPresentationViewModel.ShowMapTimeStep = false;
    }

    private void ShowInfoMessage(string message)
    {
      base.ShowInfo((Visual) this._heatMapsReportPresentation, message);
    }
  }
}
