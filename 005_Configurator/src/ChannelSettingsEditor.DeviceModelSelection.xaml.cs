/*
 * Reacts to the user picking a device model and adjusts the channel settings editor to that
 * model's registered capabilities. The model-selection handler writes the chosen type into _chDef,
 * then reads registration, resolution, panoramic and stream tables from CameraServiceFactory to
 * show, hide, enable or reset control groups. It also resolves main and alternative stream formats
 * and rebuilds the two stream option views. Checkbox handlers for the archive and registrator-only
 * options are called directly, so their dependent controls match the stored definition. A
 * sound-detector helper attaches or clears a CPU frame distributor, and two click handlers edit
 * minimum object sizes through a region-selector dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.IpDevices;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Configurator.Diagnostic.StatisticCollector;
using GUISDK;
using GUISDK.Plugins;
using GUISDK.Helpers;
using RegionSelector = GUISDK.Plugins.RegionSelector;
using StreamVideoOptions = Configurator.TabCameras.TabConnection.StreamVideoOptions;
using ChannelDecodingParams = Gardalor.FrameDecodingOutput;
using IPushFrameLocationDistributor = Gardalor.DecodingSystem.CpuAsyncFrameDistributor;
using Localization;
using Strings = Localization.Strings;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
namespace Configurator
{
    /// <summary>
    /// Логика взаимодействия для ChannelSettingsEditor.xaml
    /// </summary>
    internal partial class ChannelSettingsEditor : UserControl, ISettingsEditor, IDisposable, INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        /// <summary>
        /// Attaches or detaches the sound detector editor's frame distributor based on the
        /// channel's sound flag and the detector checkbox. If sound is off for the channel it
        /// returns at once, so an existing distributor is left in place. Any exception is logged
        /// rather than rethrown, so a decoding-service failure does not break the editor.
        /// </summary>
        private void StartSoundDetector(SecChannel ch)
        {
            if (!ch.IsSoundOn)
            {
                return;
            }
            try
            {
                bool? isChecked = CbSoundDetector.IsChecked;
                // The nullable state counts as on only when it is true. Both false and null
                // (indeterminate) go to the else branch, which clears an initialized distributor.
                if (isChecked.GetValueOrDefault() && isChecked.HasValue)
                {
                    // A distributor is created only once. Repeated calls while the box stays
                    // checked keep the existing one.
                    if (!SoundDetectorEditor.DistributerInitialized)
                    {
                        // The output gets a new Guid and an undefined video type. The channel's
                        // additional decoding info is copied onto its RGB description before the
                        // distributor is created for the preview's current channel and
                        // _soundStreamType.
                        ChannelDecodingParams arg = new ChannelDecodingParams(Guid.NewGuid(), VideoRequiredTypes.Undefined, 1);
                        arg.RgbDescr.AdditionalDecodingInfo = ch.GetAdditionalDecodingInfo();
                        IPushFrameLocationDistributor distributerAudio = ConfiguratorMain.FrameDecodingService.CreateCpuAsyncDistributor(_channelMainPreview.CurChannel, _soundStreamType, arg);
                        SoundDetectorEditor.SetAsyncDistributor(distributerAudio);
                    }
                }
                else if (SoundDetectorEditor.DistributerInitialized)
                {
                    SoundDetectorEditor.Clear();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.LogException(exc, "Не удалось подписаться на поток звука");
            }
        }

        /// <summary>
        /// Rebuilds the model-dependent part of the editor whenever the device model changes. Order
        /// matters: the format and resolution lists are filled before they become ItemsSource, and
        /// formats are resolved before the stream option views are created and the format handlers
        /// run. If no model is selected, only the controls are re-enabled, but the common tail
        /// after the branch still runs.
        /// </summary>
        private void cbDevModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is saved and switched off so the many checkbox changes below do not raise
            // important tooltips mid-rebuild. The saved value also gates the automatic
            // alternative-stream enabling further down, and it is restored at the end.
            bool allowShowTooltips = _allowShowImportantTooltips;
            _allowShowImportantTooltips = false;
            // The lists are cleared on every selection so formats from the previous model never
            // carry over. The resolution list is replaced again below when a model is chosen.
            _streamMainFormatsList.Clear();
            _streamAltFormatsList.Clear();
            _resolutionsList.Clear();
            // Unless _forbidClear is set, every feature checkbox is unchecked and the
            // device-archive panel collapsed, so a new model starts from defaults. With the flag
            // set, current check states are kept.
            if (!_forbidClear)
            {
                ChbIsPtz.IsChecked = false;
                ChbIsSoundOn.IsChecked = false;
                ChbIsSoundTransmitOn.IsChecked = false;
                CbIsMultiChannelServer.IsChecked = false;
                SpDeviceArchiveSettings.Visibility = Visibility.Collapsed;
                CbIsMultiChannelServer.Content = Strings.Configurator.ChannelSettingsEditor.IsVideoServer;
                CbIsUseDeviceArchive.IsChecked = false;
                CbIsOnlyRegistratorChannel.IsChecked = false;
                CbDeviceArchiveSynchronization.IsChecked = false;
                CbSdVideoStabilizationEnabled.IsChecked = false;
                CbSdVideoCorrectionEnabled.IsChecked = false;
            }
            // Covers an empty selection or a null first item.
            if (e.AddedItems == null || e.AddedItems.Count <= 0 || e.AddedItems[0] == null)
            {
                ChbIsPtz.IsEnabled = true;
                ChbIsSoundOn.IsEnabled = true;
                ChbIsSoundTransmitOn.IsEnabled = true;
                SpVideoServerSettings.IsEnabled = true;
                WpStreamTypeSettings.IsEnabled = true;
            }
            else
            {
                // Each model item carries its device type Guid in Tag. It is stored in _chDef
                // immediately, so every lookup below, including those through _chDef.DevTypeId,
                // refers to the new model.
                Guid guid = (Guid)((ComboBoxItem)e.AddedItems[0]).Tag;
                _chDef.DevTypeId = guid;
                // Leaving the ONVIF type drops the ONVIF settings and makes both streams use the
                // camera's own compression, frame rate and resolution. With OnvifSettings null,
                // formats are later taken from the registration tables instead of ONVIF device
                // caps.
                if (_chDef.OnvifSettings != null && guid != ConfiguratorMain.Onvif_dev_type_id)
                {
                    _chDef.MainStreamSettings.IsUsingCamCompressionSetting = true;
                    _chDef.MainStreamSettings.IsUsingCamFrameRateSetting = true;
                    _chDef.MainStreamSettings.IsUsingCamResolutionSetting = true;
                    _chDef.AlternativeStreamSettings.IsUsingCamCompressionSetting = true;
                    _chDef.AlternativeStreamSettings.IsUsingCamFrameRateSetting = true;
                    _chDef.AlternativeStreamSettings.IsUsingCamResolutionSetting = true;
                    _chDef.OnvifSettings = null;
                }
                // A model without a registered resolution list gets every VideoResolutions value,
                // parsed by its enum name. Otherwise the registered list is copied into a new
                // List, so later changes to _resolutionsList do not touch the shared table.
                if (!CameraServiceFactory.GetInstance().AllResolutionsForModels.TryGetValue(guid, out var resolutions))
                {
                    _resolutionsList = new List<Resolution>();
                    Array enumValues = typeof(VideoResolutions).GetEnumValues();
                    foreach (object enumValue in enumValues)
                    {
                        Resolution resolution = Resolution.FromString(enumValue.ToString());
                        _resolutionsList.Add(resolution);
                    }
                }
                else
                {
                    _resolutionsList = new List<Resolution>(resolutions);
                }
                // Registration info for the model drives the rest of this branch. Each capability
                // flag shows, hides, enables or resets a group of controls.
                DevType_RegInfo devType_RegInfo = CameraServiceFactory.GetInstance().DevTypeReferences[guid];
                // The DVR label takes precedence over the server label. With neither flag set, the
                // label is left as it was.
                if (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.DeviceIsDvr))
                {
                    CbIsMultiChannelServer.Content = Strings.Configurator.ChannelSettingsEditor.IsVideoServerDVR;
                }
                else if (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsCamerasAndServers))
                {
                    CbIsMultiChannelServer.Content = Strings.Configurator.ChannelSettingsEditor.IsVideoServer;
                }
                if (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsArchive))
                {
                    _chDef.ArchivePlaybackSpeeds = devType_RegInfo.ArchivePlaybackSpeeds?.ToList();
                    CbIsUseDeviceArchive.Visibility = Visibility.Visible;
                    // Synchronization is pre-checked only on a fresh selection, and only for
                    // models that declare support for it. The checkbox itself is shown either way.
                    if (!_forbidClear && devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.DeviceArchivingSynchronization_Supported))
                    {
                        CbDeviceArchiveSynchronization.IsChecked = true;
                    }
                    CbDeviceArchiveSynchronization.Visibility = Visibility.Visible;
                    // The handlers are driven by the stored _chDef flag rather than the checkbox.
                    // Dependent controls are therefore refreshed even when IsChecked did not
                    // change and no Checked or Unchecked event fired.
                    if (_chDef.DeviceArchiveSynchronization)
                    {
                        CbDeviceArchiveSynchronizationChecked(this, new RoutedEventArgs());
                    }
                    else
                    {
                        CbDeviceArchiveSynchronizationUnchecked(this, new RoutedEventArgs());
                    }
                    // The registrator-only option is offered only for DVR devices.
                    CbIsOnlyRegistratorChannel.Visibility = (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.DeviceIsDvr) ? Visibility.Visible : Visibility.Collapsed);
                    _chDef.DeviceStorageType = devType_RegInfo.StorageType;
                    // DVR storage wins over SD when both flags are set. A model that supports
                    // archiving with neither storage type throws here, outside any try block. The
                    // exception escapes the handler and skips every step after it.
                    if (_chDef.DeviceStorageType.HasFlag(DeviceStorageType.DVR))
                    {
                        CbIsUseDeviceArchive.Content = Strings.Configurator.ChannelSettingsEditor.UseDeviceArchiveDVR;
                        CbIsUseDeviceArchive.ToolTip = Strings.Configurator.ChannelSettingsEditor.UseDeviceArchiveDVRHint;
                    }
                    else if (_chDef.DeviceStorageType.HasFlag(DeviceStorageType.SD))
                    {
                        CbIsUseDeviceArchive.Content = Strings.Configurator.ChannelSettingsEditor.UseDeviceArchiveSD;
                        CbIsUseDeviceArchive.ToolTip = Strings.Configurator.ChannelSettingsEditor.UseDeviceArchiveSDHint;
                    }
                    else
                    {
                        throw new GardalorException("Не указан тип архива устройства, поддерживающего внутренний архив");
                    }
                    CbSdVideoCorrectionEnabled.Visibility = (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsSDVideoCorrection) ? Visibility.Visible : Visibility.Collapsed);
                    CbSdVideoStabilizationEnabled.Visibility = (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsSDVideoStabilization) ? Visibility.Visible : Visibility.Collapsed);
                    SpDeviceArchiveSettings.Visibility = Visibility.Visible;
                }
                else
                {
                    // Without archive support, synchronization is unchecked even when _forbidClear
                    // is set.
                    CbIsUseDeviceArchive.Visibility = Visibility.Collapsed;
                    CbDeviceArchiveSynchronization.Visibility = Visibility.Collapsed;
                    CbDeviceArchiveSynchronization.IsChecked = false;
                }
                // The registrator-only handler is chosen from both stored flags. Use of the device
                // archive is required for the checked path.
                if (_chDef.IsUseDeviceArchive && _chDef.IsOnlyRegistratorChannel)
                {
                    cbIsOnlyRegistratorChannel_Checked(this, new RoutedEventArgs());
                }
                else
                {
                    cbIsOnlyRegistratorChannel_Unchecked(this, new RoutedEventArgs());
                }
                // Example: a model with ServerStartChannelFromOne and a stored ChannelNum of 0
                // gets 1. The value was set on the model rather than through the text box, so
                // UpdateTarget pushes it to the box. If ChannelNumIgnored is also set, the next
                // block overrides it to 0.
                if (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.ServerStartChannelFromOne) && _chDef.ChannelNum < 1)
                {
                    _chDef.ChannelNum = 1;
                    ChannelNumTxt.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                }
                if (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.ServerCapability_ChannelNumIgnored))
                {
                    _chDef.ChannelNum = 0;
                    ChannelNumTxt.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                }
                // Ports are merged from the model's descriptors and the stored values. Example:
                // descriptors key 1 (default A) and key 2 (default B), stored {2: custom, 5: X},
                // give {1: A not externally defined, 2: custom, 5: X}. Stored entries win and
                // unknown keys are kept. ToDictionary throws if two descriptors share a PortKey.
                if (devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.ExternalNetworkPortsRequired))
                {
                    BSetupNetworkPorts.Visibility = Visibility.Visible;
                    if (_chDef != null)
                    {
                        Dictionary<int, ExternalNetworkPortInfo> mergedPorts = CameraServiceFactory.GetInstance().DevTypeReferences[_chDef.DevTypeId].ExternalNetworkPortDescriptors.ToDictionary((ExternalNetworkPortDescriptor descriptor) => descriptor.PortKey, (ExternalNetworkPortDescriptor descriptor) => new ExternalNetworkPortInfo(descriptor.DefaultValue, isExternallyDefined: false));
                        if (_chDef.ExternalNetworkPorts != null)
                        {
                            foreach (KeyValuePair<int, ExternalNetworkPortInfo> externalNetworkPort in _chDef.ExternalNetworkPorts)
                            {
                                if (mergedPorts.ContainsKey(externalNetworkPort.Key))
                                {
                                    mergedPorts[externalNetworkPort.Key] = externalNetworkPort.Value;
                                }
                                else
                                {
                                    mergedPorts.Add(externalNetworkPort.Key, externalNetworkPort.Value);
                                }
                            }
                        }
                        _chDef.ExternalNetworkPorts = mergedPorts;
                    }
                }
                else
                {
                    // Models that need no external ports get an empty map, so any stored ports are
                    // discarded.
                    BSetupNetworkPorts.Visibility = Visibility.Collapsed;
                    _chDef.ExternalNetworkPorts = new Dictionary<int, ExternalNetworkPortInfo>();
                }
                // Unsupported PTZ is disabled and cleared in both the model and the checkbox.
                // Supported PTZ is enabled, except in the MultiChannelCameraV1 edition, where
                // IsEnabled is left unchanged.
                if (!devType_RegInfo.Capabilities.HasFlag(DevType_Capabilities.SupportsPtz))
                {
                    ChbIsPtz.IsEnabled = false;
                    _chDef.IsPTZ = false;
                    ChbIsPtz.IsChecked = false;
                }
                else if (_cmnConf.SystemEdition != SystemEditions.MultiChannelCameraV1)
                {
                    ChbIsPtz.IsEnabled = true;
                }
                DevType_Capabilities capabilities = devType_RegInfo.Capabilities;
                // Models that cannot act as servers have the server option cleared and the server
                // settings panel disabled.
                if (capabilities.HasFlag(DevType_Capabilities.SupportsCamerasAndServers))
                {
                    SpVideoServerSettings.IsEnabled = true;
                }
                else
                {
                    _chDef.IsMultiChannelServer = false;
                    CbIsMultiChannelServer.IsChecked = false;
                    SpVideoServerSettings.IsEnabled = false;
                }
                if (capabilities.HasFlag(DevType_Capabilities.SupportsPanoramicCameras))
                {
                    SpPanoramicSettings.Visibility = Visibility.Visible;
                    // The items and selection are reset before refilling, so modes from the
                    // previous model do not remain.
                    CbPanoramaMode.Items.Clear();
                    CbPanoramaMode.SelectedIndex = -1;
                    if (CameraServiceFactory.GetInstance().PanoramicModes.TryGetValue(devType_RegInfo.DeviceTypeGuid, out var panoramicModes))
                    {
                        bool hasAreaNumberMode = panoramicModes.Any((PanoramicMode panoramicMode) => panoramicMode is PanoramicModeAreaNumber);
                        // The mode choice is offered when there are several modes or no
                        // area-number mode. Example: a single PanoramicModeAreaNumber gives false,
                        // so only the area number is editable. An empty array gives true.
                        _panoramicModeChangeSupports = (panoramicModes.Length > 1 || !hasAreaNumberMode);
                        SpAreaNum.IsEnabled = false;
                        DpPanoramaMode.Visibility = Visibility.Visible;
                        bool isModeSelected = false;
                        // Builds one combo item per mode, using the translated name or the raw
                        // name, and skips empty names. For area-number modes the tag becomes the
                        // stored area-number mode, keeping its area count, or a new mode with 1 if
                        // none is stored. If the stored mode is of another kind, the registered
                        // instance stays. An item matching the stored mode is selected and sets
                        // isModeSelected.
                        Action<PanoramicMode> addModeItem = delegate (PanoramicMode panoramicMode)
                        {
                            string modeName = LocalizationManager.Instance.LocalizationProvider.Translate(panoramicMode.NewName) ?? panoramicMode.NewName;
                            if (!string.IsNullOrEmpty(modeName))
                            {
                                if (panoramicMode is PanoramicModeAreaNumber)
                                {
                                    if (_chDef.PanoramicMode == null)
                                    {
                                        panoramicMode = new PanoramicModeAreaNumber(1);
                                    }
                                    else if (_chDef.PanoramicMode is PanoramicModeAreaNumber)
                                    {
                                        panoramicMode = _chDef.PanoramicMode;
                                    }
                                }
                                ComboBoxItem newItem = new ComboBoxItem
                                {
                                    Content = modeName,
                                    Tag = panoramicMode
                                };
                                int index = CbPanoramaMode.Items.Add(newItem);
                                if (_chDef.PanoramicMode != null && panoramicMode.Equals(_chDef.PanoramicMode))
                                {
                                    CbPanoramaMode.SelectedIndex = index;
                                    isModeSelected = true;
                                }
                            }
                        };
                        foreach (PanoramicMode mode in panoramicModes)
                        {
                            addModeItem(mode);
                        }
                        // The panoramic checkbox reflects whether a stored mode matched one of the
                        // added items.
                        CbPanoramicCamera.IsChecked = isModeSelected;
                        SpAreaNum.Visibility = (hasAreaNumberMode ? Visibility.Visible : Visibility.Collapsed);
                        // This is the single area-number case. With a stored mode, the camera is
                        // marked panoramic and the area number is editable. Otherwise the binding
                        // is removed before the text is set to 1, so the default is not pushed
                        // through the binding into the definition.
                        if (!_panoramicModeChangeSupports)
                        {
                            DpPanoramaMode.Visibility = Visibility.Collapsed;
                            if (_chDef.PanoramicMode != null)
                            {
                                CbPanoramicCamera.IsChecked = true;
                                SpAreaNum.IsEnabled = true;
                            }
                            else
                            {
                                BindingOperations.ClearBinding(TbAreaNum, TextBox.TextProperty);
                                TbAreaNum.Text = 1.ToString(CultureInfo.InvariantCulture);
                                CbPanoramicCamera.IsChecked = false;
                                SpAreaNum.IsEnabled = false;
                            }
                        }
                    }
                }
                else
                {
                    // Non-panoramic models drop any stored panoramic mode.
                    _chDef.PanoramicMode = null;
                    SpPanoramicSettings.Visibility = Visibility.Collapsed;
                }
                // Each feature counts as supported if any registered stream format of the model
                // declares it. Sound transmit also needs a registered output sound codec.
                bool supportsSound = false;
                bool supportsIo = false;
                bool supportsCamMd = false;
                bool supportsSoundTransmit = false;
                foreach (MediaStream_RegInfo streamInfo in CameraServiceFactory.GetInstance().RtfrReferences[guid].Values)
                {
                    if ((streamInfo.Capabilities.SupportedStreamTypes & (ChannelStreamTypes.MainSound | ChannelStreamTypes.AlternativeSound)) != 0)
                    {
                        supportsSound = true;
                    }
                    if ((streamInfo.Capabilities.SupportedStreamTypes & ChannelStreamTypes.IO) != 0)
                    {
                        supportsIo = true;
                    }
                    if ((streamInfo.Capabilities.SupportedStreamTypes & ChannelStreamTypes.MotionDetection) != 0)
                    {
                        supportsCamMd = true;
                    }
                    if ((streamInfo.Capabilities.SupportedStreamTypes & ChannelStreamTypes.OutputSound) != 0)
                    {
                        supportsSoundTransmit = true;
                    }
                }
                supportsSoundTransmit &= (devType_RegInfo.SupportedOutputSoundCodec != null);
                // Unsupported features are switched off in both the model and the UI, and each
                // checkbox is enabled exactly when its feature is supported. Camera motion
                // detection is reset only if it was on, and the general motion detector is turned
                // off with it.
                if (!supportsSound)
                {
                    _chDef.IsSoundOn = false;
                    ChbIsSoundOn.IsChecked = false;
                }
                if (!supportsSoundTransmit)
                {
                    _chDef.IsTransmitSoundOn = false;
                    ChbIsSoundTransmitOn.IsChecked = false;
                }
                if (!supportsIo)
                {
                    _chDef.IsIOProcessingOn = false;
                    ChbIsIoOn.IsChecked = false;
                }
                if (!supportsCamMd && _chDef.IsCamMDEnabled)
                {
                    _chDef.IsCamMDEnabled = false;
                    ChbCamMDenabled.IsChecked = false;
                    _chDef.IsMotionDetectorEnabled = false;
                    ChbMDenabled.IsChecked = false;
                }
                ChbIsSoundOn.IsEnabled = supportsSound;
                ChbIsSoundTransmitOn.IsEnabled = supportsSoundTransmit;
                ChbIsIoOn.IsEnabled = supportsIo;
                ChbCamMDenabled.IsEnabled = supportsCamMd;
                ObservableCollection<VideoStreamFormats> observableCollection = new ObservableCollection<VideoStreamFormats>();
                // Formats come from the registration table unless ONVIF device caps exist. In that
                // case each configured codec (H264, MJPEG, MPEG4 part 2) is added to both the main
                // and alternative lists.
                if (_chDef.OnvifSettings?.DeviceCaps == null)
                {
                    foreach (KeyValuePair<VideoStreamFormats, MediaStream_RegInfo> streamFormat in CameraServiceFactory.GetInstance().RtfrReferences[guid])
                    {
                        ChannelStreamTypes supportedStreamTypes = streamFormat.Value.Capabilities.SupportedStreamTypes;
                        if ((supportedStreamTypes & ChannelStreamTypes.MainVideo) != 0)
                        {
                            _streamMainFormatsList.Add(streamFormat.Key);
                            if (!observableCollection.Contains(streamFormat.Key))
                            {
                                observableCollection.Add(streamFormat.Key);
                            }
                        }
                        if ((supportedStreamTypes & ChannelStreamTypes.AlternativeVideo) != 0)
                        {
                            _streamAltFormatsList.Add(streamFormat.Key);
                            if (!observableCollection.Contains(streamFormat.Key))
                            {
                                observableCollection.Add(streamFormat.Key);
                            }
                        }
                    }
                }
                else
                {
                    if (_chDef.OnvifSettings.DeviceCaps.H264Configuration != null)
                    {
                        _streamMainFormatsList.Add(VideoStreamFormats.H264);
                        _streamAltFormatsList.Add(VideoStreamFormats.H264);
                    }
                    if (_chDef.OnvifSettings.DeviceCaps.MjpegConfiguration != null)
                    {
                        _streamMainFormatsList.Add(VideoStreamFormats.MJPEG);
                        _streamAltFormatsList.Add(VideoStreamFormats.MJPEG);
                    }
                    if (_chDef.OnvifSettings.DeviceCaps.Mpeg4Configuration != null)
                    {
                        _streamMainFormatsList.Add(VideoStreamFormats.MPEG4_Part2);
                        _streamAltFormatsList.Add(VideoStreamFormats.MPEG4_Part2);
                    }
                }
                WpStreamTypeSettings.IsEnabled = capabilities.HasFlag(DevType_Capabilities.SupportsAlternativeVideoStream);
                if (!WpStreamTypeSettings.IsEnabled)
                {
                    ChbUseAltStream.IsChecked = false;
                }
                // Only when tooltips were allowed on entry, an unchecked alternative stream is
                // switched on. The analysis stream combo is then moved to index 1 unless
                // interactive search, the face detector or any analyst is attached.
                if (WpStreamTypeSettings.IsEnabled && allowShowTooltips)
                {
                    bool? isChecked = ChbUseAltStream.IsChecked;
                    if (isChecked.GetValueOrDefault() == false && isChecked.HasValue)
                    {
                        ChbUseAltStream.IsChecked = true;
                        if (!_chDef.IsInteractiveSearchEnabled && !_chDef.IsFaceDetectorEnabled && !_chDef.IsAttachedAnyAnalyst() && CbAnalyseStreamTypes.SelectedIndex != 1)
                        {
                            CbAnalyseStreamTypes.SelectedIndex = 1;
                        }
                    }
                }
                // Setting the same index raises no SelectionChanged. When the index is already 0,
                // the handler is therefore called directly with null arguments.
                if (CbStreamTypes.SelectedIndex != 0)
                {
                    CbStreamTypes.SelectedIndex = 0;
                }
                else
                {
                    cbStreamTypes_SelectionChanged(null, null);
                }
                CbStreamFormats.ItemsSource = _streamMainFormatsList;
                CbAltStreamFormats.ItemsSource = _streamAltFormatsList;
                // A stored main format is kept if the new model still lists it. Otherwise H264 is
                // preferred, then the first listed format, then NotSelected with no selection.
                // Example: list [MJPEG, H264] with stored MPEG4 gives H264 at index 1.
                if (_chDef.MainStreamSettings.StreamFormat == VideoStreamFormats.NotSelected || !_streamMainFormatsList.Contains(_chDef.MainStreamSettings.StreamFormat))
                {
                    if (_streamMainFormatsList.Count > 0)
                    {
                        if (_streamMainFormatsList.Contains(VideoStreamFormats.H264))
                        {
                            _chDef.MainStreamSettings.StreamFormat = VideoStreamFormats.H264;
                            CbStreamFormats.SelectedIndex = _streamMainFormatsList.IndexOf(VideoStreamFormats.H264);
                        }
                        else
                        {
                            _chDef.MainStreamSettings.StreamFormat = _streamMainFormatsList[0];
                            CbStreamFormats.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        _chDef.MainStreamSettings.StreamFormat = VideoStreamFormats.NotSelected;
                        CbStreamFormats.SelectedIndex = -1;
                    }
                }
                else
                {
                    CbStreamFormats.SelectedValue = _chDef.MainStreamSettings.StreamFormat;
                }
                // The alternative format falls back to the first listed format or NotSelected,
                // with no preference for H264.
                if (_chDef.AlternativeStreamSettings.StreamFormat == VideoStreamFormats.NotSelected || !_streamAltFormatsList.Contains(_chDef.AlternativeStreamSettings.StreamFormat))
                {
                    _chDef.AlternativeStreamSettings.StreamFormat = ((_streamAltFormatsList.Count > 0) ? _streamAltFormatsList[0] : VideoStreamFormats.NotSelected);
                }
                // Washer parameters are created only when missing, so existing values survive a
                // model change.
                if (capabilities.HasFlag(DevType_Capabilities.SupportsWasherAdjusting))
                {
                    if (_chDef.WasherParameters == null)
                    {
                        _chDef.WasherParameters = new BewardWasherParameters();
                    }
                    BAdjustWasher.Visibility = Visibility.Visible;
                }
                else
                {
                    BAdjustWasher.Visibility = Visibility.Collapsed;
                }
                // Both option views are rebuilt for every model, and the old DataContext is
                // detached before replacement. Each view gets a new ChannelConnectionSettings over
                // _chDef, the resolution list, and the selected brand, or null if it is not a
                // string.
                if (_mainStreamOptions != null)
                {
                    _mainStreamOptions.DataContext = null;
                    _mainStreamOptions = null;
                }
                _mainStreamOptions = new StreamVideoOptions();
                _mainStreamOptions.Initialize(new ChannelConnectionSettings(_chDef), isMainStream: true, _resolutionsList, CbDevBrandName.SelectedValue as string);
                if (_altStreamOptions != null)
                {
                    _altStreamOptions.DataContext = null;
                    _altStreamOptions = null;
                }
                _altStreamOptions = new StreamVideoOptions();
                _altStreamOptions.Initialize(new ChannelConnectionSettings(_chDef), isMainStream: false, _resolutionsList, CbDevBrandName.SelectedValue as string);
                // The resolved formats are pushed into the combos. When a combo already shows the
                // value, its handler is called directly so dependent UI still refreshes. The
                // unboxing cast throws if SelectedValue is not a VideoStreamFormats; such errors
                // are logged and the method continues.
                try
                {
                    if (CbStreamFormats.SelectedValue == null || (VideoStreamFormats)CbStreamFormats.SelectedValue != _chDef.MainStreamSettings.StreamFormat)
                    {
                        CbStreamFormats.SelectedValue = _chDef.MainStreamSettings.StreamFormat;
                    }
                    else
                    {
                        cbStreamFormats_SelectionChanged(null, null);
                    }
                    if (CbAltStreamFormats.SelectedValue == null || (VideoStreamFormats)CbAltStreamFormats.SelectedValue != _chDef.AlternativeStreamSettings.StreamFormat)
                    {
                        CbAltStreamFormats.SelectedValue = _chDef.AlternativeStreamSettings.StreamFormat;
                    }
                    else
                    {
                        cbAltStreamFormats_SelectionChanged(null, null);
                    }
                    CbAltStreamFormats.SelectedValue = _chDef.AlternativeStreamSettings.StreamFormat;
                }
                catch (Exception exc)
                {
                    ExceptionHandler.LogException(exc, "fdkldlglfgngln,ln,lfgn");
                }
            }
            // Common tail for both branches. The change-settings button appears only when the
            // rebuilt parameter map has entries, then statistics and the preview are reset.
            BuildDeviceParametersMap();
            BChangeCameraSettings.Visibility = ((_deviceParametersMap.Count > 0) ? Visibility.Visible : Visibility.Collapsed);
            ResetStatisticHolder();
            ClearPreview(true);
            // Connection types are looked up by device type and the resolved stream format. The
            // alternative label is updated only when the alternative stream is used, and keeps its
            // previous text otherwise.
            if (_chDef != null && _chDef.IsConfigured)
            {
                NetworkConnectionTypes connectionType = CameraServiceFactory.GetInstance().RtfrReferences[_chDef.DevTypeId][_chDef.MainStreamSettings.StreamFormat].ConnectionType;
                TbMainConType.Text = connectionType.GetLocalizedDescription();
                if (_chDef.UseAlternativeStream)
                {
                    connectionType = CameraServiceFactory.GetInstance().RtfrReferences[_chDef.DevTypeId][_chDef.AlternativeStreamSettings.StreamFormat].ConnectionType;
                    TbAltConType.Text = connectionType.GetLocalizedDescription();
                }
            }
            ShowStreamRotationWarningIfNecessary();
            // The tooltip flag returns to its value on entry before the tooltips are shown.
            _allowShowImportantTooltips = allowShowTooltips;
            ShowImportantTooltips(true);
        }

        /// <summary>
        /// Shows the stored minimum object size as a centred rectangle in relative coordinates on a
        /// 640x480 selector. Example: width 0.2 and height 0.1 give Rect(0.4, 0.45, 0.2, 0.1). On
        /// OK, each side is capped at 0.5 and rounded to two decimals, so 0.3456 becomes 0.35 and
        /// 0.73 becomes 0.5. The results go to the sliders, not directly to _chDef. Cancel changes
        /// nothing, and the selector is disposed after the dialog closes.
        /// </summary>
        private void bSetupMdObjMinSize_Click(object sender, RoutedEventArgs e)
        {
            using RegionSelector selector = new RegionSelector();
            Rect selectedRegion = new Rect(0.5 - (double)_chDef.MinObjWidth / 2.0, 0.5 - (double)_chDef.MinObjHeight / 2.0, _chDef.MinObjWidth, _chDef.MinObjHeight);
            selector.Initialize(_chDef.Id, 640, 480, selectedRegion, _chDef.MainStreamRotationMode);
            DialogWindow dialogWindow = new DialogWindow(this, Strings.Configurator.ChannelSettingsEditor.ObjectMinSizeSelectDialogTitle, selector);
            dialogWindow.ShowDialog();
            bool? dialogResult = dialogWindow.DialogResult;
            if (dialogResult.HasValue && dialogResult.Value)
            {
                SlMinMOwidth.Value = Math.Round(Math.Min(selector.RelativeRect.Width, 0.5), 2);
                SlMinMOheight.Value = Math.Round(Math.Min(selector.RelativeRect.Height, 0.5), 2);
            }
        }

        /// <summary>
        /// Same flow as the handler above, but it reads MinIxObjWidth and MinIxObjHeight and writes
        /// the SlMinIxObj sliders, with the same 0.5 cap and two-decimal rounding.
        /// </summary>
        private void bSetupIxObjMinSize_Click(object sender, RoutedEventArgs e)
        {
            using RegionSelector selector = new RegionSelector();
            Rect selectedRegion = new Rect(0.5 - (double)_chDef.MinIxObjWidth / 2.0, 0.5 - (double)_chDef.MinIxObjHeight / 2.0, _chDef.MinIxObjWidth, _chDef.MinIxObjHeight);
            selector.Initialize(_chDef.Id, 640, 480, selectedRegion, _chDef.MainStreamRotationMode);
            DialogWindow dialogWindow = new DialogWindow(this, Strings.Configurator.ChannelSettingsEditor.ObjectMinSizeSelectDialogTitle, selector);
            dialogWindow.ShowDialog();
            bool? dialogResult = dialogWindow.DialogResult;
            if (dialogResult.HasValue && dialogResult.Value)
            {
                SlMinIxObjWidth.Value = Math.Round(Math.Min(selector.RelativeRect.Width, 0.5), 2);
                SlMinIxObjHeight.Value = Math.Round(Math.Min(selector.RelativeRect.Height, 0.5), 2);
            }
        }
    }
}
