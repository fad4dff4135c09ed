/*
 * Shows a plugin video analyst as an entry in the camera analytics list. Activation adds the
 * plugin's GUID to AttachedAnalystsForEditing and AnalystsSettings and makes sure a general
 * settings slot exists; deactivation only removes the GUID from the editing list. Opening settings
 * deserializes the channel-specific and general settings and builds a settings host with a frame
 * distributor for the analysed stream. It then runs the plugin's own editor and serializes any
 * returned objects that differ back into the channel's AnalystsSettings and the shared plugin
 * settings. Clearing removes only the channel-specific entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using MelneDorSDK;
using Localization.Strings;
using Strings = Localization.Strings;
namespace Configurator.TabCameras.TabAnalyze
{
  internal class PluginAnalyticItem : AnalyticItem
  {
    private readonly IPluginSettings _pluginSettings;
    private readonly IChannelServerProvider _channelServerProvider;
    private readonly ConfiguratorServerInfo _configuratorServerInfo;
    private readonly ICommonConfigReader _commonConfigReader;
    private readonly IFrameDecodingService _frameDecodingService;
    private readonly IRtChannelsProvider _rtChannelsProvider;

    public PluginAnalyticItem(PluginDefinition pluginDefinition,
      IChannelAnalyticsSettings channelAnalyticsSettings,
      IPluginSettings pluginSettings,
      IChannelServerProvider channelServerProvider,
      bool isPerspectiveRequired,
      bool isInternalMotionDetectorRequired,
      ICommonConfigReader commonConfigReader,
      IRtChannelsProvider rtChannelsProvider,
      IFrameDecodingService frameDecodingService,
      BasicCameraSettingsVm basicCameraSettingsVm,
      ConfiguratorServerInfo configuratorServerInfo) 
      : base(pluginDefinition, channelAnalyticsSettings, basicCameraSettingsVm, isPerspectiveRequired, isInternalMotionDetectorRequired)
    {
      _pluginSettings = pluginSettings;
      _channelServerProvider = channelServerProvider;
      _commonConfigReader = commonConfigReader;
      _rtChannelsProvider = rtChannelsProvider;
      _frameDecodingService = frameDecodingService;
      _configuratorServerInfo = configuratorServerInfo;
      Name = pluginDefinition.PluginName;
      // The upper-case GUID of the plugin type serves as PluginId.
      PluginId = pluginDefinition.PluginType.GUID.ToString().ToUpperInvariant();
      IsSettingsRequired = pluginDefinition.IsSettingsRequired;
      ClearSettingsCommand = new RelayCommand(ClearSettings,  o => IsActive);
      OpenSettingsCommand = new RelayCommand(OpenSettings,  o => IsActive);
      HelpText = "";
      // Each prerequisite adds one line ending in a newline, and the last newline is then removed.
      // For example, with both prerequisites the text ends as two lines with no trailing newline,
      // and with neither the text stays empty.
      if (IsPerspectiveRequired)
        HelpText += string.Format("{0}\n", Strings.Configurator.ChannelTab.PerspectiveMustBeActive);
      if (IsInternalMotionDetectorRequired)
        HelpText += string.Format("{0}\n", Strings.Configurator.ChannelTab.MotionDetectorMustBeActive);
      if (HelpText != null && HelpText.Length > 2)
        HelpText = HelpText.Remove(HelpText.Length - 1);
    }

    private void OpenSettings(object obj)
    {
      var channelAnalyticSettings = ChannelAnalyticsSettings;
      
      if (channelAnalyticSettings == null)
        return;
      
      // The struct fields are set to null first so that the struct is definitely assigned even if
      // deserialization fails. The later assignment to newSetting copies the struct.
      Gardalor.PluginSettings settings;
      
      settings.channelSpecificSettings = null;
      settings.generalSettings = null;
      var formatter = new BinaryFormatter();
      var generalSettings = ChannelAnalyticsSettings.ChannelGeneralSettings as ChannelGeneralSettings;
      // Only the concrete ChannelGeneralSettings type provides SecChannel, which deserialization
      // and the real-time channel both need.
      if (generalSettings == null)
        throw new GardalorException("expected ChannelAnalyticsSettings");
      ChannelStreamTypes channelStreamType;
      try
      {
        var pchSettings = new SettingsManager().FindAndDeserializeSettingsInChannel(PluginDefinition.PluginType.GUID, generalSettings.SecChannel);
        settings.channelSpecificSettings = pchSettings;
        byte[] pluginSettings = _pluginSettings.GetPluginSettings(PluginDefinition.PluginType.GUID);
        // A null array, or the empty array returned for an unknown GUID, leaves the general
        // settings null.
        if (pluginSettings != null && pluginSettings.Length != 0)
        {
          var memoryStream = new MemoryStream(pluginSettings);
          settings.generalSettings = formatter.Deserialize(memoryStream);
        }
      }
      catch (Exception ex)
      {
        // Deserialization errors are reported with the plugin name, and any field not yet read
        // stays null.
        LoggedExceptions.ProcessFatal(ex, string.Format("error while trying DeSerialize plugin settings for {0}", PluginDefinition.PluginName));
      }
      // With an alternative stream, the main stream maps to FirstStream and anything else to
      // SecondStream. Without one, FirstStream is always used.
      if (ChannelAnalyticsSettings.ChannelGeneralSettings.IsAlternativeStreamActive)
      {
        var analyseStreamType = ChannelAnalyticsSettings.AnalyseStreamType;
        channelStreamType = analyseStreamType == StreamTypes.MainStream ? ChannelStreamTypes.FirstStream : ChannelStreamTypes.SecondStream;
      }
      else
        channelStreamType = ChannelStreamTypes.FirstStream;
      var settingsHost = _pluginSettings.CreateSettingsHost(ChannelAnalyticsSettings, _configuratorServerInfo, _channelServerProvider, PluginDefinition, _commonConfigReader);
      var output = new FrameDecodingOutput(settingsHost.Id, VideoRequiredTypes.OneRgb24, 1);
      output.RgbDescr.AdditionalDecodingInfo = ChannelAnalyticsSettings.GetAdditionalDecodingInfo();
      var rtChannel = RealTimeCameraChannelCreator.CreateRtChannel(_rtChannelsProvider, generalSettings.SecChannel);
      // The distributor is disposed as soon as the plugin's editing call returns.
      using (var cpuAsyncDistributor = _frameDecodingService.CreateCpuAsyncDistributor(rtChannel, channelStreamType, output))
      {
        settingsHost.SetAsyncDistributor(cpuAsyncDistributor);
        var newSetting = settings;
        // Both checks run, so a type that matches both gets two instances and the second result
        // wins. Only the client path sets IsSettingsWasOpen.
        if (PluginDefinition.PluginType.IsSubclassOf(typeof (VideoAnalyst)))
        {
          var videoAnalyst = (VideoAnalyst) Activator.CreateInstance(PluginDefinition.PluginType);
          newSetting = videoAnalyst.SetSettings(ChannelAnalyticsSettings.ChannelGeneralSettings.Id, settingsHost, settings);
        }
        if (PluginDefinition.PluginType.GetInterfaces().Contains(typeof (IVideoAnalystClient)))
        {
          var videoAnalystClient = (IVideoAnalystClient) Activator.CreateInstance(PluginDefinition.PluginType);
          IsSettingsWasOpen = true;
          newSetting = videoAnalystClient.SetSettings(ChannelAnalyticsSettings.ChannelGeneralSettings.Id, settingsHost, settings, _frameDecodingService);
        }
        // This compares references, so saving is skipped only when the plugin returns the same
        // objects. Any new object causes re-serialization, even if its content is equal.
        if (newSetting.channelSpecificSettings == settings.channelSpecificSettings && newSetting.generalSettings == settings.generalSettings)
          return;
        try
        {
          // Channel-specific settings are stored as bytes under the plugin GUID, and null removes
          // the entry.
          if (newSetting.channelSpecificSettings != null)
          {
            var memoryStream = new MemoryStream();
            formatter.Serialize(memoryStream, newSetting.channelSpecificSettings);
            if (ChannelAnalyticsSettings.AnalystsSettings.ContainsKey(PluginDefinition.PluginType.GUID))
              ChannelAnalyticsSettings.AnalystsSettings[PluginDefinition.PluginType.GUID] = memoryStream.ToArray();
            else
              ChannelAnalyticsSettings.AnalystsSettings.Add(PluginDefinition.PluginType.GUID, memoryStream.ToArray());
          }
          else
            ChannelAnalyticsSettings.AnalystsSettings.Remove(PluginDefinition.PluginType.GUID);
          // General settings go to the shared plugin settings, and null clears them there.
          if (newSetting.generalSettings != null)
          {
            var memoryStream = new MemoryStream();
            formatter.Serialize(memoryStream, newSetting.generalSettings);
            _pluginSettings.ReplacePluginSettings(PluginDefinition.PluginType.GUID, memoryStream.ToArray());
          }
          else
            _pluginSettings.ClearPluginSettings(PluginDefinition.PluginType.GUID);
        }
        catch (Exception ex)
        {
          LoggedExceptions.ProcessFatal(ex, string.Format("error while trying serialize plugin settings for {0}", PluginDefinition.PluginName));
        }
      }
    }

    private void ClearSettings(object o)
    {
      if (!GUIcommon.ConfirmDlg(Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText))
        return;
      // Only channel-specific data is removed; the plugin's general settings in the common config
      // remain.
      ChannelAnalyticsSettings.AnalystsSettings.Remove(PluginDefinition.PluginType.GUID);
      GUIcommon.ShowInfo(Strings.Configurator.ChannelTab.SettingsSuccessCleaned);
    }

    protected override void OnDeactivated()
    {
      // This leaves AnalystsSettings and UseAnalysts as they are.
      ChannelAnalyticsSettings.AttachedAnalystsForEditing.Remove(PluginDefinition.PluginType.GUID);
    }

    protected override void OnActivated()
    {
      // Without a plugin settings store, activation does nothing at all.
      if (_pluginSettings == null)
        return;
      List<Guid> forEditing = ChannelAnalyticsSettings.AttachedAnalystsForEditing;
      // The GUID is added only once. Existing AnalystsSettings data is kept, and a null
      // placeholder is added only when no entry exists.
      if (forEditing.IndexOf(PluginDefinition.PluginType.GUID) == -1)
      {
        forEditing.Add(PluginDefinition.PluginType.GUID);
        if (!ChannelAnalyticsSettings.AnalystsSettings.ContainsKey(PluginDefinition.PluginType.GUID))
          ChannelAnalyticsSettings.AnalystsSettings.Add(PluginDefinition.PluginType.GUID, null);
      }
      // UseAnalysts is recomputed only here, from whether any analyst is in the editing list.
      ChannelAnalyticsSettings.UseAnalysts = forEditing.Count > 0;
      _pluginSettings.AddEmptyPluginSettings(PluginDefinition.PluginType.GUID);
    }
  }
}
