/*
 * Code-behind for the interactive search settings dialog. It edits a local copy of the object size
 * limits, the indexator and mixture flags, and the camera position. These values are written back
 * to IChannelAnalyticsSettings only when the view model raises SuccesfullyOk. On load it reads the
 * settings from the InteractiveSearchSettingsVm data context, copies them into dependency
 * properties, fills the camera position combo box, and then sets itself as the data context. Two
 * handlers open a region selector over the channel video, letting the user pick the minimum or
 * maximum object size as a rectangle relative to the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonTools.Indexator;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Plugins;
using Gardalor.GUI;
namespace Configurator.TabCameras.TabAnalyze
{
  public partial class InteractiveSearchSettings : UserControl
  {
    /// <summary>
    /// These dependency properties hold the edited values; their registered defaults are always
    /// replaced on load.
    /// </summary>
    public static readonly DependencyProperty MixtureDistributionEnableProperty = DependencyProperty.Register("MixtureDistributionEnable", typeof (bool), typeof (InteractiveSearchSettings), new PropertyMetadata(false));
    public static readonly DependencyProperty IsIndexatorEnabledProperty = DependencyProperty.Register("IsIndexatorEnabled", typeof (bool), typeof (InteractiveSearchSettings), new PropertyMetadata(false));
    public static readonly DependencyProperty MinIxObjWidthProperty = DependencyProperty.Register("MinIxObjWidth", typeof (float), typeof (InteractiveSearchSettings), new PropertyMetadata(0.0f));
    public static readonly DependencyProperty MinIxObjHeightProperty = DependencyProperty.Register("MinIxObjHeight", typeof (float), typeof (InteractiveSearchSettings), new PropertyMetadata(0.0f));
    public static readonly DependencyProperty MaxIxObjWidthProperty = DependencyProperty.Register("MaxIxObjWidth", typeof (float), typeof (InteractiveSearchSettings), new PropertyMetadata(0.0f));
    public static readonly DependencyProperty MaxIxObjHeightProperty = DependencyProperty.Register("MaxIxObjHeight", typeof (float), typeof (InteractiveSearchSettings), new PropertyMetadata(0.0f));
    private IChannelAnalyticsSettings _channelAnalyticsSettings;
    /// <summary>
    /// The list order matches the combo box items, so a selected index maps directly to an entry
    /// here.
    /// </summary>
    private readonly List<CamPosition> _camPositions = new List<CamPosition>();
    /// <summary>
    /// This stays null until a selection is recorded, and in that case OK leaves the stored
    /// CameraPositionIndex unchanged.
    /// </summary>
    private int? _selectedCameraPositionIndex;

    public bool MixtureDistributionEnable
    {
      get { return (bool) GetValue(MixtureDistributionEnableProperty); }
      set { SetValue(MixtureDistributionEnableProperty, value); }
    }

    public bool IsIndexatorEnabled
    {
      get { return (bool) GetValue(IsIndexatorEnabledProperty); }
      set { SetValue(IsIndexatorEnabledProperty, value); }
    }

    public float MinIxObjWidth
    {
      get { return (float) GetValue(MinIxObjWidthProperty); }
      set { SetValue(MinIxObjWidthProperty, value); }
    }

    public float MinIxObjHeight
    {
      get { return (float) GetValue(MinIxObjHeightProperty); }
      set { SetValue(MinIxObjHeightProperty, value); }
    }

    public float MaxIxObjWidth
    {
      get { return (float) GetValue(MaxIxObjWidthProperty); }
      set { SetValue(MaxIxObjWidthProperty, value); }
    }

    public float MaxIxObjHeight
    {
      get { return (float) GetValue(MaxIxObjHeightProperty); }
      set { SetValue(MaxIxObjHeightProperty, value); }
    }

    public InteractiveSearchSettings()
    {
      InitializeComponent();
      // Setup waits for Loaded, because it needs the data context to be a view model.
      Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      var vm = DataContext as InteractiveSearchSettingsVm;
      if (vm == null)
        return;
      // The closure reads the field when OK fires, which is after the field is assigned below.
      vm.SuccesfullyOk += () =>
      {
        _channelAnalyticsSettings.MinIxObjHeight = MinIxObjHeight;
        _channelAnalyticsSettings.MinIxObjWidth = MinIxObjWidth;
        _channelAnalyticsSettings.MaxIxObjWidth = MaxIxObjWidth;
        _channelAnalyticsSettings.MaxIxObjHeight = MaxIxObjHeight;
        _channelAnalyticsSettings.IsIndexatorActive = IsIndexatorEnabled;
        _channelAnalyticsSettings.MixtureDistributionEnabled = MixtureDistributionEnable;
        if (_selectedCameraPositionIndex.HasValue)
          _channelAnalyticsSettings.CameraPositionIndex = _selectedCameraPositionIndex.Value;
      };
      _channelAnalyticsSettings = vm.ChannelAnalyticsSettings;
      MinIxObjHeight = _channelAnalyticsSettings.MinIxObjHeight;
      MinIxObjWidth = _channelAnalyticsSettings.MinIxObjWidth;
      MaxIxObjWidth = _channelAnalyticsSettings.MaxIxObjWidth;
      MaxIxObjHeight = _channelAnalyticsSettings.MaxIxObjHeight;
      IsIndexatorEnabled = _channelAnalyticsSettings.IsIndexatorActive;
      MixtureDistributionEnable = _channelAnalyticsSettings.MixtureDistributionEnabled;
      InitCamPositions();
      // Setting the control as its own data context makes bindings resolve against the properties
      // above. This has to come last because the view model was needed first. If Loaded fires
      // again, the cast above gives null and setup is skipped, so positions are not added twice.
      DataContext = this;
    }

    private void InitCamPositions()
    {
      _camPositions.Add(new CamPosition()
      {
        Name = Localization.Strings.Common.Analysis.CamPosRoom,
        Cps = CamerasPositions.Room
      });
      _camPositions.Add(new CamPosition()
      {
        Name = Localization.Strings.Common.Analysis.CamPosStreet,
        Cps = CamerasPositions.Street
      });
      List<string> positionNames = _camPositions.Select(cp => cp.Name).ToList();
      CbCameraPositions.ItemsSource = positionNames;
      // The combo starts with no selection so the loop can select the entry whose enum value
      // equals the stored index. For example, a stored value equal to (int)CamerasPositions.Street
      // selects index 1.
      CbCameraPositions.SelectedIndex = -1;

      for (int index = 0; index < _camPositions.Count; ++index)
      {
        if ((int) _camPositions[index].Cps == _channelAnalyticsSettings.CameraPositionIndex)
          CbCameraPositions.SelectedIndex = index;
      }

      // If the stored value matches no entry, the first entry is selected; the count check guards
      // an empty list.
      if (CbCameraPositions.SelectedIndex != -1 || _camPositions.Count <= 0)
        return;

      CbCameraPositions.SelectedIndex = 0;
    }

    private void SetupIxObjMax(object sender, RoutedEventArgs e)
    {
      using (RegionSelector relativeRectSelector = new RegionSelector())
      {
        // Builds the current maximum size as a rectangle centred in the frame. For example, a
        // width of 0.6 gives a left edge of 0.5 - 0.3 = 0.2.
        Rect rect = new Rect(0.5 - (double) MaxIxObjWidth / 2.0, 0.5 - (double) MaxIxObjHeight / 2.0, MaxIxObjWidth, MaxIxObjHeight);

        relativeRectSelector.Initialize(_channelAnalyticsSettings.ChannelGeneralSettings.Id, 646, 485, rect, _channelAnalyticsSettings.ChannelGeneralSettings.MainStreamRotationMode);
        
        var dialogWindow = new DialogWindow(this, Localization.Strings.Configurator.ChannelSettingsEditor.ObjectMaxSizeSelectDialogTitle, relativeRectSelector);
        dialogWindow.ShowDialog();
        
        // If the dialog closed without a result or was cancelled, nothing changes.
        if (!dialogWindow.DialogResult.HasValue)
          return;
        
        bool? dialogResult = dialogWindow.DialogResult;
        
        if (!dialogResult.Value)
          return;
        
        // Results go to the sliders, capped at 1 and rounded to two decimals; for example, 0.456
        // becomes 0.46.
        SlMaxIxObjWidth.Value = Math.Round(Math.Min(relativeRectSelector.RelativeRect.Width, 1.0), 2);
        
        SlMaxIxObjHeight.Value = Math.Round(Math.Min(relativeRectSelector.RelativeRect.Height, 1.0), 2);
        
        // Each maximum is raised to at least the current minimum slider value. For example, a
        // minimum of 0.3 and a selected maximum of 0.2 yields 0.3.
        SlMaxIxObjWidth.Value = Math.Max(SlMinIxObjWidth.Value, SlMaxIxObjWidth.Value);
        
        SlMaxIxObjHeight.Value = Math.Max(SlMaxIxObjHeight.Value, SlMinIxObjHeight.Value);
      }
    }

    private void SetupIxObjMinSize(object sender, RoutedEventArgs e)
    {
      using (var relativeRectSelector = new RegionSelector())
      {
        var rect = new Rect(0.5 - (double) MinIxObjWidth/2.0, 0.5 - (double) MinIxObjHeight/2.0, MinIxObjWidth, MinIxObjHeight);
        relativeRectSelector.Initialize(_channelAnalyticsSettings.ChannelGeneralSettings.Id, 646, 485, rect, _channelAnalyticsSettings.ChannelGeneralSettings.MainStreamRotationMode);
        var dialogWindow = new DialogWindow(this, Localization.Strings.Configurator.ChannelSettingsEditor.ObjectMinSizeSelectDialogTitle, relativeRectSelector);
        dialogWindow.ShowDialog();
        if (!dialogWindow.DialogResult.HasValue)
          return;

        bool? dialogResult = dialogWindow.DialogResult;
        
        if(!dialogResult.Value)
          return;
        
        // The minimum is capped at 0.5 and rounded to two decimals, and it is not compared with
        // the maximum.
        SlMinIxObjWidth.Value = Math.Round(Math.Min(relativeRectSelector.RelativeRect.Width, 0.5), 2);
        
        SlMinIxObjHeight.Value = Math.Round(Math.Min(relativeRectSelector.RelativeRect.Height, 0.5), 2);
      }
    }

    private void cbCameraPosition_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Changes before the settings are loaded are ignored, and so is a cleared selection of -1.
      if (_channelAnalyticsSettings == null || CbCameraPositions.SelectedIndex < 0)
        return;
      // The choice is only recorded here; it reaches the settings when OK is pressed.
      _selectedCameraPositionIndex = (int) _camPositions[CbCameraPositions.SelectedIndex].Cps;
    }
  }
}
