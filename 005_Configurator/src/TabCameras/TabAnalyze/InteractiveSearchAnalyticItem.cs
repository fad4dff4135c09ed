/*
 * Shows interactive search as one entry in the camera analytics list and copies its on/off state
 * into the channel analytics settings, raising TreeSettingsChanged on every switch. The entry can
 * only be active while the basic motion detector is on and the device motion detector is not. If
 * either condition fails, it is forced off at construction. The settings command opens a modal
 * dialog that edits the same settings object, and the clear command resets the size limits and
 * flags after the user confirms.
 */
using System;
using Gardalor.GUI;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;
using Localization.Strings;
using Strings = Localization.Strings;
namespace Configurator.TabCameras.TabAnalyze
{
  internal class InteractiveSearchAnalyticItem : AnalyticItem
  {
    private readonly IWindowPresenter _windowPresenter;

    public InteractiveSearchAnalyticItem(IChannelAnalyticsSettings channelAnalyticsSettings, IWindowPresenter windowPresenter, BasicCameraSettingsVm basicCameraSettingsVm) : base(null, channelAnalyticsSettings, basicCameraSettingsVm, false, false)
    {
      _windowPresenter = windowPresenter;
      // The stored state is applied first, and the enabled check below then overrides it, so these
      // steps must stay in this order.
      SetActive(ChannelAnalyticsSettings.IsInteractiveSearchActive);
      IsEnabled = basicCameraSettingsVm.MotionDetectorIsActive == true && ChannelAnalyticsSettings.IsDeviceMotionDetectorActive != true;
      Name = Strings.Configurator.ChannelTab.InteractiveSearch;
      IsInternalMotionDetectorRequired = true;
      if (!IsEnabled)
        SetActive(false);
      PluginId = "11EA4B56-559B-4AB7-B8A7-80EB116BF56D";
      AreSettingsEnabled = true;
      // Settings can only be opened while the item is active, but clearing is always allowed.
      OpenSettingsCommand = new RelayCommand(OpenInteractiveSearchSettings,  o => IsActive);
      ClearSettingsCommand = new RelayCommand(ClearSettings);
      HelpText = Strings.Configurator.ChannelTab.MotionDetectorMustBeActive;
    }

    public event Action TreeSettingsChanged;

    private void ClearSettings(object o)
    {
      if (!GUIcommon.ConfirmDlg(Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText))
        return;
      // The minimum object size resets to 0.05 and the maximum to 1, both relative to the frame.
      ChannelAnalyticsSettings.MinIxObjHeight = 0.05f;
      ChannelAnalyticsSettings.MinIxObjWidth = 0.05f;
      ChannelAnalyticsSettings.MaxIxObjWidth = 1f;
      ChannelAnalyticsSettings.MaxIxObjHeight = 1f;
      ChannelAnalyticsSettings.IsIndexatorActive = false;
      ChannelAnalyticsSettings.MixtureDistributionEnabled = false;
      GUIcommon.ShowInfo(Strings.Configurator.ChannelTab.SettingsSuccessCleaned);
    }

    private void OpenInteractiveSearchSettings(object sender)
    {
      var inits = new InteractiveSearchSettingsVm(Strings.Configurator.ChannelTab.InteractiveSearchSettings, ChannelAnalyticsSettings);
      var windowPresenterOptions = new WindowPresenterOptions(false, WindowBottomButtons.None, false);
      _windowPresenter.ShowOkCancel(inits, windowPresenterOptions);
    }

    protected override void OnActivated()
    {
      ChannelAnalyticsSettings.IsInteractiveSearchActive = true;
      // The delegate is copied to a local before the null check, so an unsubscribe between the
      // check and the call cannot cause a null invocation.
      Action treeSettingsChanged = TreeSettingsChanged;
      if (treeSettingsChanged == null)
        return;
      treeSettingsChanged();
    }

    protected override void OnDeactivated()
    {
      ChannelAnalyticsSettings.IsInteractiveSearchActive = false;
      Action treeSettingsChanged = TreeSettingsChanged;
      if (treeSettingsChanged == null)
        return;
      treeSettingsChanged();
    }
  }
}
