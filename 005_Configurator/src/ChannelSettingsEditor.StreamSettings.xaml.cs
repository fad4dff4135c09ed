/*
 * Event handlers for one camera channel's editor: connection fields, stream format and resolution,
 * sound, motion detection, analysis mode and device parameters. Most handlers write the user's
 * choice into the channel definition _chDef. Many then call ResetStatisticHolder and ClearPreview,
 * or invoke RefreshDelegate, so the preview and the host react to the new settings. Dialogs for
 * region selection, the motion test, RTF help, camera parameters and IO testing are shown modally.
 * Work that may block, such as disposing the motion test or sending parameters to the device, runs
 * on the thread pool. ShowImportantTooltips shows at most one warning balloon per call and keeps
 * it in _tips so the next call can hide it first.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Helpers;
using Configurator.Diagnostic;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Localization;
using Strings = Localization.Strings;
using VideoViewer = Gardalor.GUI.RtViewer;
using CameraSettingsEditor = Configurator.TabCameras.TabConnection.CameraSettingsEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using GUISDK;

namespace Configurator
{
    /// <summary>
    /// Represents control for editing camera settings.
    /// </summary>
    // ReSharper disable once RedundantNameQualifier
    internal partial class ChannelSettingsEditor /* ReSharper disable once RedundantExtendsListEntry*/ : UserControl, IComponentConnector,
        IRefreshableControl, IDisposable, INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider,
        IPingSenderFactory
    {
        /// <summary>
        /// Real time channel.
        /// </summary>
        private RealTimeCameraChannel CurChannel
        {
            get
            {
                // The channel is looked up by _chDef.Id on every read, not cached. A missing
                // channel raises GardalorException, so callers never receive null.
                var rt = ConfiguratorMain.RtChannelsProvider.GetRealTimeCameraChannel(_chDef.Id);
                if (rt == null)
                {
                    throw new GardalorException("CurChannel == null");
                }
                return rt;
            }
        }

        /// <summary>
        ///     Callback for setting custom size of interactive search object.
        /// </summary>
        private void bSetupIxObjMaxSize_Click(object sender, RoutedEventArgs e)
        {
            using (var customRegionSelector = new GUISDK.Plugins.RegionSelector())
            {
                // The stored maximum sizes are fractions of the frame, and the rectangle is
                // centred in the unit square. For example, 0.4 by 0.3 gives a rectangle starting
                // at (0.3, 0.35).
                var rect = new Rect(0.5 - _chDef.MaxIxObjWidth / 2, 0.5 - _chDef.MaxIxObjHeight / 2, _chDef.MaxIxObjWidth, _chDef.MaxIxObjHeight);
                // The selector works on a fixed 640x480 surface and gets the main stream's
                // rotation mode, so the region matches how the main stream is shown.
                customRegionSelector.Initialize(_chDef.Id, 640, 480, rect,
                    _chDef.MainStreamRotationMode);
                var window = new DialogWindow(this, Strings.Configurator.ChannelSettingsEditor.ObjectMaxSizeSelectDialogTitle, customRegionSelector);
                window.ShowDialog();

                // DialogResult is nullable, and only an explicit true applies the selection.
                // Closing or cancelling leaves the sliders as they were.
                if (window.DialogResult.HasValue && window.DialogResult.Value)
                {
                    // Each side is capped at 1.0 and rounded to two decimals. For example, 1.037
                    // becomes 1.0 and 0.456 becomes 0.46.
                    SlMaxIxObjWidth.Value = Math.Round(Math.Min(customRegionSelector.RelativeRect.Width, 1.0), 2);
                    SlMaxIxObjHeight.Value = Math.Round(Math.Min(customRegionSelector.RelativeRect.Height, 1.0), 2);
                    // Each maximum is then raised to at least the matching minimum slider, so the
                    // maximum never ends up below the minimum.
                    SlMaxIxObjWidth.Value = Math.Max(SlMinIxObjWidth.Value, SlMaxIxObjWidth.Value);
                    SlMaxIxObjHeight.Value = Math.Max(SlMaxIxObjHeight.Value, SlMinIxObjHeight.Value);
                }
            }
        }

        private void expConSettings_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled here, and it starts the stream query as if the query button
            // had been pressed.
            if (e.Key == Key.Return)
            {
                var sourceElement = sender as UIElement;
                // Focus leaves the edited field before the query runs. Bindings that update on
                // lost focus then push the typed text into the model first.
                BStreamQuery.Focus();
                try
                {
                    bStreamQuery_Click(this, new RoutedEventArgs());
                }
                finally
                {
                    // Focus is returned to the original element even when the query throws. If the
                    // sender is not a UIElement, focus stays on the query button.
                    sourceElement?.Focus();
                }
            }
        }

        /// <summary>
        ///     Callback for the button of motion detector testing.
        /// </summary>
        private void bMDtest_Click(object sender, RoutedEventArgs e)
        {
            // An unconfigured channel gets an info message and no test window.
            if (!_chDef.IsConfigured)
            {
                GUIcommon.ShowInfo(this, Strings.Configurator.ChannelSettingsEditor.ChannelIsNotConfiguredError);
                return;
            }

            // The test viewer is sized for a 4:3 picture.
            var viewerAspectRatio = 4.0 / 3;
            var mdTest = new MDtest();
            // StreamQuery runs before the test is initialized with the channel definition and the
            // frame decoding service.
            StreamQuery();
            mdTest.Initialize(_chDef, viewerAspectRatio, FrameDecodingService);
            try
            {
                var window = new DialogWindow(this, Strings.Configurator.ChannelSettingsEditor.MotionDetectorCheckTitle, mdTest);
                // Принудительно перенаправляем события в RtViewer, чтобы нормально заработало управление PTZ с клавиатуры
                var windowType = typeof(DialogWindow);
                // The handlers are attached to this dialog instance only, so they go away with it
                // and do not keep mdTest alive afterwards.
                window.AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(
                    (s, a) =>
                    {
                        // The viewer is re-read and cast on every key event. Preview events on the
                        // window arrive before the focused child handles them.
                        var viewer = (VideoViewer) mdTest.RtViewer;
                        viewer.OnKeyDown(s, a);
                    }));
                window.AddHandler(Keyboard.PreviewKeyUpEvent, new KeyEventHandler(
                    (s, a) =>
                    {
                        var viewer = (VideoViewer) mdTest.RtViewer;
                        viewer.OnKeyUp(s, a);
                    }));
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.IsCancelButtonVisible = false;
                window.ShowDialog();
            }
            finally
            {
                // Disposal is queued to the thread pool so closing the dialog does not wait on it.
                // Exceptions are caught and logged, because an unhandled exception on a pool
                // thread ends the process.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        mdTest.Dispose();
                    }
                    catch (Exception ex)
                    {
                        ex.LogException("");
                    }
                }, null);
            }
        }

        /// <summary>
        ///     Callback for changing format of stream (AlternativeLow or Main).
        /// </summary>
        private void cbStreamFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Called directly with null arguments from cbStreamTypes_SelectionChanged, in which
            // case e?.AddedItems is null. Then only the resolution and binding refresh below runs.
            // isMainStream is always passed as true here.
            OnSelectedStreamFormatChanged(e?.AddedItems, true);
        }

        /// <summary>
        /// Stores the newly selected format in the main or alternative stream settings, then
        /// matches the stream's ONVIF resolution to an encoder token for that format. Finally it
        /// rebinds the stream options view and updates archive-related visibility.
        /// </summary>
        private void OnSelectedStreamFormatChanged(IList addedItems, bool isMainStream)
        {
            //список разрешений от устройства для формата потока, если он определен через onvif
            OnvifVideoSourceResolution streamResolution = null;
            if (_chDef == null)
            {
                return;
            }

            var streamSettings = isMainStream ? _chDef.MainStreamSettings : _chDef.AlternativeStreamSettings;
            if (addedItems != null && addedItems.Count > 0)
            {
                // A format different from the stored one clears IsTestedMain, so the stream counts
                // as untested again. Re-selecting the same format keeps the flag.
                if (streamSettings.StreamFormat != (VideoStreamFormats) addedItems[0])
                {
                    _chState.IsTestedMain = false;
                }
                streamSettings.StreamFormat = (VideoStreamFormats) addedItems[0];
            }

            //определяем поддерживаемые устройством разрешения, если устройство работает по onvif и в конфигах прописано разрешение для формата потока
            OnvifSettings onvifSettings = _chDef.OnvifSettings;
            if (onvifSettings != null)
            {
                // The resolution is only looked up when OnvifSettings exists. A null resolution
                // skips all token matching below.
                streamResolution = isMainStream ? _chDef.OnvifSettings.MainStreamResolution : _chDef.OnvifSettings.AlternativeStreamResolution;
            }

            if (onvifSettings != null && streamResolution != null)
            {
                string resolutionTokenKey = null;
                Dictionary<string, List<OnvifVideoSourceResolution>> currentStreamFormatEncoderResolutionsMap = null;

                // Only H264, MJPEG and MPEG4_Part2 have encoder maps. Any other format leaves the
                // map null, so the token key stays empty and the reset branch below runs.
                switch (streamSettings.StreamFormat)
                {
                    case VideoStreamFormats.H264:
                        currentStreamFormatEncoderResolutionsMap = _chDef.OnvifSettings.DeviceCaps.H264Configuration.VideoEncoderResolutionsMap;
                        break;
                    case VideoStreamFormats.MJPEG:
                        currentStreamFormatEncoderResolutionsMap = _chDef.OnvifSettings.DeviceCaps.MjpegConfiguration.VideoEncoderResolutionsMap;
                        break;
                    case VideoStreamFormats.MPEG4_Part2:
                        currentStreamFormatEncoderResolutionsMap = _chDef.OnvifSettings.DeviceCaps.Mpeg4Configuration.VideoEncoderResolutionsMap;
                        break;
                }

                // выясняем разрешение, установленное для другого потока
                var otherStreamResolutiuonToken = isMainStream
                    ? _chDef.OnvifSettings.AlternativeStreamResolutionToken
                    : _chDef.OnvifSettings.MainStreamResolutionToken;

                if (currentStreamFormatEncoderResolutionsMap != null)
                {
                    // проверяем, поддерживается ли формат потока разрешением для другого потока. В качецстве индикатора формата потока смотрим на путь к профайлу
                    resolutionTokenKey = currentStreamFormatEncoderResolutionsMap
                        .FirstOrDefault(pair => pair.Value.Any(ovsr => streamResolution.Equals(ovsr) && otherStreamResolutiuonToken != pair.Key)).Key;
                }

                //Если под выбранное разрешение не удаётся найти профайл с форматом потока, то ставим стандартное разрешение и профайл, ничего не отсылаем в камеру
                if (string.IsNullOrEmpty(resolutionTokenKey))
                {
                    // Only the side being edited is reset. The other stream's resolution and token
                    // stay as they are.
                    if (isMainStream)
                    {
                        _chDef.OnvifSettings.MainStreamResolution = null;
                        _chDef.OnvifSettings.MainStreamResolutionToken = null;
                    }
                    else
                    {
                        _chDef.OnvifSettings.AlternativeStreamResolution = null;
                        _chDef.OnvifSettings.AlternativeStreamResolutionToken = null;
                    }

                    streamSettings.IsUsingCamResolutionSetting = true;
                }
                else
                {
                    if (isMainStream)
                    {
                        // The resolution itself is kept; only the token changes to one that
                        // supports the new format.
                        _chDef.OnvifSettings.MainStreamResolutionToken = resolutionTokenKey;
                    }
                    else
                    {
                        _chDef.OnvifSettings.AlternativeStreamResolutionToken = resolutionTokenKey;
                    }
                }
            }


            //Получаем текущие local-настройки потока
            var streamOptions = isMainStream ? _mainStreamOptions : _altStreamOptions;

            //Если выбранный формат потока не null
            if (streamSettings.StreamFormat != VideoStreamFormats.NotSelected)
            {
                // The registration info for this device type and format is what the options view
                // is rebound to.
                MediaStream_RegInfo mediaStreamInfo = CameraServiceFactory.GetInstance().RtfrReferences[_chDef.DevTypeId][streamSettings.StreamFormat];

                // Statistics and preview are reset before rebinding, because they were gathered
                // with the previous format.
                ResetStatisticHolder();
                ClearPreview(false);
                streamOptions?.UpdateBindings(mediaStreamInfo, streamSettings);
            }
            else
            {
                // With no format selected, the options are rebound with no registration info, and
                // the preview and statistics are left alone.
                streamOptions?.UpdateBindings(null, streamSettings);
            }

            // Archive visibility and the thinning help button are refreshed on every path,
            // including the NotSelected one.
            ChangeArchiveAdvancedSettingsVisibility();
            SetArchiveThinningHelpButtonVisibility();
        }

        /// <summary>
        ///     Callback for the help button's camera setup tip.
        /// </summary>
        private void bCamHelp_Click(object sender, RoutedEventArgs e)
        {
            string title = Strings.Configurator.ChannelSettingsEditor.CameraHelpTitle;
            ShowRtfWindow(_cameraConnectionHelpPath, title);
        }

        private void ShowRtfWindow(string path, string title)
        {
            // A missing help file does nothing at all, with no message to the user.
            if (File.Exists(path))
            {
                try
                {
                    // FileShare.ReadWrite lets the file open while another process has it open for
                    // writing. The stream stays open until the dialog closes, because RtfInfo
                    // reads from it.
                    using (Stream reader = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var dialog = new DialogWindow(this, title, new RtfInfo(reader))
                        {
                            Icon = Application.Current.MainWindow.Icon,
                            IsCancelButtonVisible = false
                        };
                        dialog.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Read or display errors are only logged; the user sees no dialog.
                    ex.LogException(string.Empty);
                }
            }
        }

        /// <summary>
        ///     Callback for the log button.
        /// </summary>
        private void bCamLog_Click(object sender, RoutedEventArgs e)
        {
            // Hide followed by Show displays the log window again whether it was visible or not.
            _logWnd.Hide();
            _logWnd.Show();
        }

        private void bStop_Click(object sender, RoutedEventArgs e)
        {
            ClearPreview(true);
        }

        private void chbIsSoundOn_Click(object sender, RoutedEventArgs e)
        {
            // Toggling sound restarts the preview and statistics and lets the host refresh through
            // RefreshDelegate.
            ResetStatisticHolder();
            ClearPreview(true);
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        ///     Callback for the sound slider.
        /// </summary>
        private void soundSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The volume reaches the preview only while sound is on for the channel. The icon
            // below updates either way.
            if (_chDef != null && _chDef.IsSoundOn)
            {
                _channelMainPreview.VolumeSliderOnValueChanged(e.NewValue);
            }

            // Icon bands: an absolute value below 0.01 is mute, (0, 33] is low, (33, 66] is medium
            // and above 66 is high. For example, 0.005 shows mute, 20 low and 50 medium. A value
            // of -0.01 or less matches no branch and leaves the icon unchanged.
            if (Math.Abs(e.NewValue) < 0.01)
            {
                SoundImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/sound_no.png"));
            }
            else if (e.NewValue > 0 && e.NewValue <= 33)
            {
                SoundImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/sound_low.png"));
            }
            else if (e.NewValue > 33 && e.NewValue <= 66)
            {
                SoundImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/sound_medium.png"));
            }
            else if (e.NewValue > 66)
            {
                SoundImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/sound_high.png"));
            }
        }

        private void chbCamMDenabled_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null && checkbox.IsChecked.HasValue)
            {
                // Turning on the camera's own motion detector unchecks analytics plugins and shows
                // a 7-second balloon without delay. Unchecking only clears the preview below.
                if (checkbox.IsChecked.Value)
                {
                    CbUseAnalystsPlugins.IsChecked = false;
                    BalloonTip.TryShow(ChbCamMDenabled, Strings.Configurator.ChannelSettingsEditor.CameraBuiltInMotionDetectorWarning,
                        SystemIcons.Information,
                        delay: 0,
                        duration: 7000,
                        canShow: CanShowImportantTooltips);
                }
            }

            ClearPreview(true);
        }

        private void DetectFpsRB_Checked(object sender, RoutedEventArgs e)
        {
            // The two radio buttons keep the analysis flags mutually exclusive: this one sets
            // normal analysis and clears optimized analysis.
            _chDef.IsUseAnalyzeTemp = true;
            _chDef.IsUseOprimizedAnalyzeTemp = false;
        }

        private void DetectOptimizedRB_Checked(object sender, RoutedEventArgs e)
        {
            // The counterpart of DetectFpsRB_Checked: optimized analysis on, normal analysis off.
            _chDef.IsUseAnalyzeTemp = false;
            _chDef.IsUseOprimizedAnalyzeTemp = true;
        }

        private void DetectOptimizedIFrameOnly_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            // The cast throws if the sender is not a CheckBox. An indeterminate state leaves
            // UseOnlyIFrame unchanged.
            var chb = (CheckBox)sender;
            if (!chb.IsChecked.HasValue)
            {
                return;
            }
            _chDef.UseOnlyIFrame = chb.IsChecked.Value;
        }

        private void bChangeCameraSettings_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a channel or with an empty device type.
            if (_chDef == null || _chDef.DevTypeId == Guid.Empty)
            {
                return;
            }
            // The device type comes from the selected model item's Tag, which
            // cbDevBrandName_SelectionChanged fills with the model Guid, not from _chDef.
            var model = (ComboBoxItem)CbDevModelNames.SelectedItem;
            var devTypeId = (Guid)model.Tag;
            var devInfo = CameraServiceFactory.GetInstance().DevTypes[devTypeId];
            // The last argument is true only when the DeviceParametersFormatIndependent capability
            // bit is set.
            var editor = new CameraSettingsEditor(_resolutionsList, _deviceParametersMap, (devInfo.Capabilities & DevType_Capabilities.DeviceParametersFormatIndependent) != 0)
            {
                StreamTypes = CbStreamTypes.ItemsSource as ObservableCollection<string>,
            };
            editor.Owner = GUIcommon.FindActiveWindow();
            var result = editor.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // The preview is stopped before new parameters are sent to the device.
                ClearPreview(true);

                // The wait cursor and the disabled button stay in place until the background
                // work's finally block restores them.
                Application.Current.MainWindow.Cursor = Cursors.Wait;
                BChangeCameraSettings.IsEnabled = false;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        // Sending uses the channel's current connection parameters. A false result
                        // goes through the same catch path as an exception, so both end in the
                        // failure message.
                        if (!CameraServiceFactory.GetInstance().DevTypes[devTypeId].SetDeviceParameters(_chDef.ExtractConnectionParameters(), editor.Result))
                        {
                            throw new Exception();
                        }
                        MessageBox.Show(Strings.Configurator.ChannelSettingsEditor.CameraSettingsIsChanged,
                            Strings.Configurator.ChannelSettingsEditor.SettingsIsAppliedTitle,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        ex.LogException(string.Empty);
                        MessageBox.Show(Strings.Configurator.ChannelSettingsEditor.CameraSettingsChangeFailed, Strings.Configurator.ChannelSettingsEditor.Error,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    finally
                    {
                        // The cursor and button are WPF objects owned by the UI thread, so they
                        // are restored through the dispatcher. Invoke makes the worker wait until
                        // this runs.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                                try
                                {
                                    Application.Current.MainWindow.Cursor = Cursors.Arrow;
                                    BChangeCameraSettings.IsEnabled = true;
                                }
                                catch (Exception)
                                {
                                }
                        }, SDKCommon.DefaultPluginDispatcherPriority);
                    }
                }, null);
            }
        }

        private void cbInteractiveSearchEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning off interactive search also turns off the indexator, but only when a channel
            // is loaded.
            if (_chDef != null) CbIndexatorEnabled.IsChecked = false;
        }

        /// <summary>
        ///     Callback for PTZ checkbox.
        /// </summary>
        private void chbIsPTZ_Click(object sender, RoutedEventArgs e)
        {
            ResetStatisticHolder();
            ClearPreview(true);
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        ///     Callback for face detector enabled checkbox.
        /// </summary>
        private void chbIsFaceDetectorEnabled_Click(object sender, RoutedEventArgs e)
        {
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        ///     Callback for IIS checkbox.
        /// </summary>
        private void cbInteractiveSearchEnabled_Click(object sender, RoutedEventArgs e)
        {
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        ///     Callback for the password field.
        /// </summary>
        private void passwordBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (_chDef != null)
            {
                // The bound value is trimmed after the binding writes it, so leading and trailing
                // spaces are never stored.
                _chDef.Password = _chDef.Password.Trim();
            }
        }

        /// <summary>
        ///     Callback for the login field.
        /// </summary>
        private void loginTextBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (_chDef != null)
            {
                // Same trimming as the password: surrounding whitespace is removed from the stored
                // login.
                _chDef.Login = _chDef.Login.Trim();
            }
        }

        /// <summary>
        ///     Callback for the IP field.
        /// </summary>
        private void tbIp_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (_chDef != null)
            {
                _chDef.Ip = _chDef.Ip.Trim();
                _chDef.Ip = Regex.Replace(_chDef.Ip, @"^(\w+://)", string.Empty);
            }
        }

        /// <summary>
        /// Nothing is shown when warnings are disabled, no channel is loaded, tips are not allowed
        /// or the control is hidden. The else-if chain shows at most one tip, in this order: IP,
        /// brand, model, format hint, analysis stream warning.
        /// </summary>
        private void ShowImportantTooltips(bool? showDualstreamHint = false)
        {
            if (_disableConfiguratorWarnings) return;

            try
            {
                if (_chDef == null)
                {
                    return;
                }

                if (!_allowShowImportantTooltips)
                {
                    return;
                }

                if (Visibility != Visibility.Visible)
                {
                    return;
                }

                // Tips from the previous call are hidden and forgotten first, so warnings never
                // pile up.
                foreach (var tip in _tips)
                {
                    if (tip != null)
                        BalloonTip.TryHide(tip);
                }
                _tips.Clear();

                var currentTips = new List<BalloonTip>();

                // These handlers lock the ancestor's changed-settings warning when a tip first
                // opens and unlock it when the last one closes. Failures are logged so a tip never
                // throws into the UI.
                var lockTipLifeMode = new RoutedEventHandler((s, ev) =>
                {
                    try
                    {
                        this.FindAncestor<ChannelsConfigEditor>()?.ShowChangedStreamSettingsWarningLock();
                    }
                    catch (Exception e)
                    {
                        e.LogException("fguibgfmbfgklkb");
                    }
                });
                var unlockTipLifeMode = new RoutedEventHandler((s, ev) =>
                {
                    try
                    {
                        this.FindAncestor<ChannelsConfigEditor>()?.ShowChangedStreamSettingsWarningUnlock();
                    }
                    catch (Exception e)
                    {
                        e.LogException("gttffgtfguibgfmbfgklkb");
                    }
                });

                // The IP warning appears when the connection section is open and the address is
                // empty or the loopback value.
                if (ExpConSettings != null && ExpConSettings.IsExpanded && TbIp != null && LIp != null && (string.IsNullOrEmpty(TbIp.Text) || TbIp.Text.Trim() == "127.0.0.1"))
                {
                    currentTips.Add(BalloonTip.TryShow(LIp, Strings.Configurator.ChannelSettingsEditor.TooltipWarningIp, SystemIcons.Information, 500, 7000,
                        canShow: CanShowImportantTooltips, firstOpenHandler: lockTipLifeMode, lastclosedHandler: unlockTipLifeMode));
                }
                else if (ExpConSettings != null && ExpConSettings.IsExpanded && CbDevBrandName != null && LDevBrandName != null && CbDevBrandName.SelectedIndex < 0)
                {
                    currentTips.Add(BalloonTip.TryShow(LDevBrandName, Strings.Configurator.ChannelSettingsEditor.TooltipWarningBrandName, SystemIcons.Information, 500, 7000,
                        canShow: CanShowImportantTooltips, firstOpenHandler: lockTipLifeMode, lastclosedHandler: unlockTipLifeMode));
                }
                else if (ExpConSettings != null && ExpConSettings.IsExpanded && CbDevModelNames != null && LDevModelNames != null && CbDevModelNames.SelectedIndex < 0)
                {
                    currentTips.Add(BalloonTip.TryShow(LDevModelNames, Strings.Configurator.ChannelSettingsEditor.TooltipWarningModelName, SystemIcons.Information, 500, 7000,
                        canShow: CanShowImportantTooltips, firstOpenHandler: lockTipLifeMode, lastclosedHandler: unlockTipLifeMode));
                }
                else if (ExpDataFlowSettings != null && ExpDataFlowSettings.IsExpanded && showDualstreamHint != false)
                {
                    currentTips.Add(BalloonTip.TryShow(CbStreamFormats, Strings.Configurator.ChannelSettingsEditor.TooltipWarningCheckFormat,
                        SystemIcons.Information, 500, 7000,
                        canShow: CanShowImportantTooltips, firstOpenHandler: lockTipLifeMode, lastclosedHandler: unlockTipLifeMode));
                }
                else
                {
                    // Used only when no earlier tip applies, and shown only if the warning is
                    // non-empty and the analysis section is open.
                    var streamTypeWarning = ChannelAnalyseStreamTypeWarning();

                    if (!string.IsNullOrEmpty(streamTypeWarning) && ExpAnalyzeSetting != null && ExpAnalyzeSetting.IsExpanded)
                    {
                        var tip = BalloonTip.TryShow(CbAnalyseStreamTypes, streamTypeWarning, SystemIcons.Information, 500, 7000,
                            canShow: CanShowImportantTooltips, firstOpenHandler: lockTipLifeMode, lastclosedHandler: unlockTipLifeMode);
                        currentTips.Add(tip);
                    }
                }

                // TryShow may return null. Only real tips are kept for hiding on the next call.
                foreach (var tip in currentTips)
                {
                    if (tip != null)
                        _tips.Add(tip);
                }
            }
            catch (Exception ex)
            {
                // Any failure while choosing or showing tips is logged and swallowed.
                ex.LogException("fvifdmmkfdkd");
            }
        }

        /// <summary>
        /// Passed to BalloonTip as the canShow callback, so the flag is read when BalloonTip checks
        /// it rather than when the tip is requested.
        /// </summary>
        public bool CanShowImportantTooltips()
        {
            return _allowShowImportantTooltips;
        }

        private void cbDevBrandName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] != null)
            {
                var brandName = (string) e.AddedItems[0];
                // The brand's model Guids become combo items with the model name as Content and
                // the Guid as Tag. bChangeCameraSettings_Click later reads that Tag.
                List<Guid> modelNamesToBrand = CameraServiceFactory.GetDeviceStructure().ModelsByManufacturer[brandName];
                var itemsList = new List<ComboBoxItem>(modelNamesToBrand.Count);
                itemsList.AddRange(
                    modelNamesToBrand.Select(modelId => new ComboBoxItem
                    {
                        Content = CameraServiceFactory.GetDeviceStructure().ModelNames[modelId],
                        Tag = modelId
                    }));
                // The list is sorted by ordinal string comparison of names, so ordering is
                // case-sensitive and not culture-aware.
                itemsList.Sort((cbi1, cbi2) => string.CompareOrdinal(cbi1.Content as string, cbi2.Content as string));
                CbDevModelNames.ItemsSource = new ObservableCollection<ComboBoxItem>(itemsList);

                // Panoramic and device-archive panels are collapsed and the multi-channel caption
                // is reset whenever the brand changes.
                SpPanoramicSettings.Visibility = Visibility.Collapsed;
                SpDeviceArchiveSettings.Visibility = Visibility.Collapsed;
                CbIsMultiChannelServer.Content = Strings.Configurator.ChannelSettingsEditor.IsVideoServer;

                // A brand with one model has it selected automatically, with _forbidClear raised
                // only around that assignment.
                if (itemsList.Count == 1)
                {
                    _forbidClear = true;
                    CbDevModelNames.SelectedIndex = 0;
                    _forbidClear = false;
                }

                // false suppresses the format hint after a brand change.
                ShowImportantTooltips(false);
            }
        }

        private void cbStreamTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CbStreamTypes.SelectedIndex != -1 && _chDef != null)
            {
                _forbidClear = true;

                // Index 0 is the main stream; any other index edits the alternative stream.
                if (CbStreamTypes.SelectedIndex == 0)
                {
                    CbStreamFormats.ItemsSource = _streamMainFormatsList;
                    // Setting SelectedValue to the value already shown raises no SelectionChanged.
                    // In that case the format handler is called directly so the options view is
                    // still refreshed.
                    if (CbStreamFormats.SelectedValue == null ||
                        (VideoStreamFormats) CbStreamFormats.SelectedValue != _chDef.MainStreamSettings.StreamFormat)
                    {
                        CbStreamFormats.SelectedValue = _chDef.MainStreamSettings.StreamFormat;
                    }
                    else
                    {
                        cbStreamFormats_SelectionChanged(null, null);
                    }
                }
                else
                {
                    CbStreamFormats.ItemsSource = _streamAltFormatsList;
                    if (CbStreamFormats.SelectedValue == null ||
                        (VideoStreamFormats) CbStreamFormats.SelectedValue != _chDef.AlternativeStreamSettings.StreamFormat)
                    {
                        CbStreamFormats.SelectedValue = _chDef.AlternativeStreamSettings.StreamFormat;
                    }
                    else
                    {
                        cbStreamFormats_SelectionChanged(null, null);
                    }
                    CbStreamFormats.SelectedValue = _chDef.AlternativeStreamSettings.StreamFormat;
                }

                // _forbidClear is set back here on the normal path.
                _forbidClear = false;

                ShowImportantTooltips(null);
            }
        }

        private void cbAnalyseStreamTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_chDef != null)
            {
                // Index 0 means Main. Any other index, including -1 for no selection, means
                // Alternative.
                _chDef.AnalyseStreamType = CbAnalyseStreamTypes.SelectedIndex == 0 ? StreamTypes.Main : StreamTypes.Alternative;
            }
        }

        private void chbUseAltStream_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_chDef != null)
            {
                _chDef.UseAlternativeStream = false;
                // Turning off the alternative stream also turns off archive stream switching.
                // UpdateTarget re-reads the bound value so the checkbox shows the cleared flag.
                _chDef.AllowChangeArchiveStream = false;
                AllowChangeArchiveStreamCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateTarget();


            }

            // These UI changes run even without a channel. Forcing index 0 switches the format
            // combo back to the main stream whenever the index differs.
            CbStreamTypes.IsEnabled = false;
            WpAnalyseStreamType.Visibility = Visibility.Collapsed;
            SpAlternative.Visibility = Visibility.Collapsed;
            CbStreamTypes.SelectedIndex = 0;
            ClearPreview(true);
        }

        private void chbUseAltStream_Checked(object sender, RoutedEventArgs e)
        {
            if (_chDef != null)
            {
                _chDef.UseAlternativeStream = true;
            }

            CbStreamTypes.IsEnabled = true;
            WpAnalyseStreamType.Visibility = Visibility.Visible;
            TbMainStreamLabel.Visibility = Visibility.Visible;
            SpAlternative.Visibility = Visibility.Visible;
            if (_chDef != null)
            {
                // The analysis and archive combos are restored from the channel, with 0 for Main
                // and 1 for Alternative.
                CbAnalyseStreamTypes.SelectedIndex = _chDef.AnalyseStreamType == StreamTypes.Main ? 0 : 1;
                CbArchiveStreamTypes.SelectedIndex = _chDef.ArchiveStreamType == StreamTypes.Main ? 0 : 1;
            }
            // Enabling the second stream restarts statistics and preview.
            ResetStatisticHolder();
            ClearPreview(true);
        }

        private void CreateIoAdvancedAndShowWindow()
        {
            try
            {
                // The IO panel is disposed when its modal window closes. The window copies the
                // main window's title when one exists and is owned by the active window.
                using (var ioAdvencedWindow = new IOAdvanced())
                {
                    ioAdvencedWindow.Initialize(_channelMainPreview.CurChannel, _chDef);
                    var window = new Window();
                    if (Application.Current != null && Application.Current.MainWindow != null)
                        window.Title = Application.Current.MainWindow.Title;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.SizeToContent = SizeToContent.WidthAndHeight;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.Owner = GUIcommon.FindActiveWindow();

                    window.Content = new SelectActionTemplate
                    {
                        Title = Strings.Configurator.ChannelSettingsEditor.IOTestingTitle,
                        SubTitle = Strings.Configurator.ChannelSettingsEditor.IOTestingSubTitle,
                        TemplateContent = ioAdvencedWindow
                    };
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the IO window is logged, and the editor
                // carries on.
                ex.LogException("{8915ADD8-2B3D-407B-8D07-0728A25C955A}");
            }
        }
    }
}
