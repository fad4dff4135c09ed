/*
 * Event handlers for the archive, sound, motion-detection, stream-type, panoramic and connection
 * controls of the channel settings editor. Most of them read and write the shared _chDef channel
 * definition and then enable, disable or refresh the controls that depend on it. Many of them
 * return early when _chDef is null, so they do nothing if they fire before a channel is bound.
 * Some handlers call others directly: device-archive toggling runs the registrator-only handlers,
 * and the IO test runs the stream query first, so the resulting enabled state depends on that call
 * order. Handlers that change what the preview shows call ClearPreview and then RefreshDelegate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.GUI.Sound;
using Gardalor.RealTimeFrameProviding;
using Configurator.Diagnostic.StatisticCollector;
using GUISDK;
using GUISDK.Helpers;
using Localization.Strings.Configurator;
using ChannelSettingsEditorStrings = Localization.Strings.Configurator.ChannelSettingsEditor;
using RecordingSchedule = Configurator.TabCameras.TabArchive.RecordingSchedule;
using RecordingScheduleVm = Configurator.TabCameras.TabArchive.RecordingScheduleVm;
using Point = System.Windows.Point;

namespace Configurator
{
    internal partial class ChannelSettingsEditor : INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        /// <summary>
        /// The IO test needs a configured channel. The stream query runs synchronously first. The
        /// IO window is then queued on the current dispatcher at plugin priority, so it is created
        /// only after this click handler has returned.
        /// </summary>
        private void bTestIO_Click(object sender, RoutedEventArgs e)
        {
            if (!_chDef.IsConfigured)
            {
                GUIcommon.ShowInfo(this, ChannelSettingsEditorStrings.ChannelIsNotConfiguredError);
                return;
            }

            bStreamQuery_Click(this, new RoutedEventArgs());
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(CreateIoAdvancedAndShowWindow),
                                                     SDKCommon.DefaultPluginDispatcherPriority);
        }

        /// <summary>
        /// Sound recording cannot stay checked while the archive is off. Unchecking the archive
        /// therefore also unchecks the sound checkbox, once a channel is bound.
        /// </summary>
        private void chbArcEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_chDef != null)
            {
                ChbSoundRecEnabled.IsChecked = false;
            }
        }

        /// <summary>
        /// A null IsChecked changes nothing. When checked, analysis moves to the alternative stream
        /// and the analysis combo is set to match, with index 1 for Alternative. When unchecked,
        /// the archive combo goes back to index 0, the main stream.
        /// </summary>
        private void chbUseAltStream_Click(object sender, RoutedEventArgs e)
        {
            if (ChbUseAltStream.IsChecked == true)
            {
                _chDef.AnalyseStreamType = StreamTypes.Alternative;

                CbAnalyseStreamTypes.SelectedIndex = (_chDef.AnalyseStreamType == StreamTypes.Main) ? 0 : 1;
            }
            else if (ChbUseAltStream.IsChecked == false)
            {
                CbArchiveStreamTypes.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Enabling the device archive unlocks its four dependent checkboxes. If registrator-only
        /// mode is already checked, its handler runs again with this editor as sender. Because the
        /// sender is not a CheckBox, the confirmation dialog is skipped and the mode's restrictions
        /// are simply applied again.
        /// </summary>
        private void cbIsUseDeviceArchive_Checked(object sender, RoutedEventArgs e)
        {
            CbIsOnlyRegistratorChannel.IsEnabled = true;
            CbDeviceArchiveSynchronization.IsEnabled = true;
            CbSdVideoCorrectionEnabled.IsEnabled = true;
            CbSdVideoStabilizationEnabled.IsEnabled = true;
            if (CbIsOnlyRegistratorChannel.IsChecked.HasValue && CbIsOnlyRegistratorChannel.IsChecked.Value)
                cbIsOnlyRegistratorChannel_Checked(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Synchronization is cleared in both the checkbox and the model, so the model never keeps
        /// synchronization on without a device archive. The unchecked registrator-only handler then
        /// runs to re-enable the settings expanders.
        /// </summary>
        private void cbIsUseDeviceArchive_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_chDef == null)
                return;
            CbDeviceArchiveSynchronization.IsChecked = false;
            _chDef.DeviceArchiveSynchronization = false;
            CbIsOnlyRegistratorChannel.IsEnabled = false;
            CbDeviceArchiveSynchronization.IsEnabled = false;
            CbSdVideoCorrectionEnabled.IsEnabled = false;
            CbSdVideoStabilizationEnabled.IsEnabled = false;
            cbIsOnlyRegistratorChannel_Unchecked(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Opens the weekly recording schedule editor in a modal dialog. The editor starts from the
        /// channel's current intervals.
        /// </summary>
        private void ConfigureRecordByScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_chDef != null)
                using (var rs = new RecordingSchedule())
                {
                    try
                    {
                        // The editor width is the primary screen width minus 80, applied only when
                        // positive. For example, a 1920 screen gives 1840.
                        if (SystemParameters.PrimaryScreenWidth - 80 > 0)
                        {
                            rs.Width = SystemParameters.PrimaryScreenWidth - 80;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogException(ex, "doiodsdf");
                    }
                    var vm = new RecordingScheduleVm(ChannelSettingsEditorStrings.RecordBySheduleTitle) { InitialWeekIntervals = _chDef.ArchiveSheduleWeekIntervals };
                    rs.DataContext = vm;
                    var dlg = new SelectActionTemplate { Title = ChannelSettingsEditorStrings.RecordBySheduleTitle, SubTitle = _chDef.Name + " (" + _chDef.Ip + ")", TemplateContent = rs };
                    
                    // The intervals are written back only when the dialog returns true. Cancelling
                    // or closing leaves the channel's schedule as it was.
                    if (new DialogWindow(this, ChannelSettingsEditorStrings.RecordBySheduleWndTitle, dlg) { Background = GUIcommon.McGray, MinWidth = 640, MinHeight = 260 }.ShowDialog() == true)
                        _chDef.ArchiveSheduleWeekIntervals = vm.ResultSheduleWeekIntervals;
                }
        }

        /// <summary>
        /// Returns when optimized analysis is already on, so repeated Checked events change
        /// nothing. The null checks cover Checked events raised while the XAML is still loading and
        /// named elements are not yet assigned.
        /// </summary>
        private void rbMdBasicConfigMode_Checked(object sender, RoutedEventArgs e)
        {
            if (RbMdBasicConfigMode == null || _chDef == null || _chDef.IsUseOprimizedAnalyzeTemp)
            {
                return;
            }

            // The model flag is set first, then both radio buttons are synced so that only the
            // optimized option shows as selected.
            _chDef.IsUseOprimizedAnalyzeTemp = true;
            if (DetectOptimizedRb != null)
            {
                DetectOptimizedRb.IsChecked = true;
            }
            if (DetectFpsRb != null)
            {
                DetectFpsRb.IsChecked = false;
            }
        }

        /// <summary>
        /// Positions the connection-settings popup above the button stored in its Tag, in two
        /// passes. The first pass runs now, using a fixed vertical offset chosen by the button's
        /// Tag value: -1, 0, 1 or any other. The second pass runs after a short delay and uses the
        /// popup's measured height.
        /// </summary>
        private void ConnectionSettingToolTip_IsVisibleChanged(object sender,
                                                               DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!ConnectionSettingToolTip.IsVisible)
                {
                    return;
                }

                var but = ConnectionSettingToolTip.Tag as Button;
                if (but != null)
                {
                    var pos = but.TranslatePoint(new Point(0, 0), this);
                    var x = pos.X;
                    var y = pos.Y;

                    // A Tag that is not a boxed int makes this cast throw. The catch below logs
                    // the exception and the popup keeps its old margin.
                    if ((int)but.Tag == -1)
                    {
                        y -= 158.39;
                    }
                    else if ((int)but.Tag == 0)
                    {
                        y -= 126.47; ;
                    }
                    else if ((int)but.Tag == 1)
                    {
                        y -= 200.31;
                    }
                    else
                    {
                        y -= 200.31;
                    }

                    // The popup is moved 170 left of the button and both coordinates are clamped
                    // to at least 10. For example, a button at (100, 300) with Tag 0 gives x =
                    // -70, clamped to 10, and y = 300 - 126.47 = 173.53.
                    x -= 170;
                    if (x < 10)
                    {
                        x = 10;
                    }

                    if (y < 10)
                    {
                        y = 10;
                    }

                    ConnectionSettingToolTip.Margin = new System.Windows.Thickness(x, y, 0, 0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, "fdmdfkdbk");
            }

            /// To update the value of ConnectionSettingToolTip.ActualHeight
            ThreadPool.QueueUserWorkItem(a =>
            {
                Thread.Sleep(250);
                // The delayed pass runs on a pool thread, so all access to the popup is marshalled
                // back to the UI thread before it is positioned.
                GUIcommon.BeginInvokeIfRequired(() =>
                {
                    try
                    {
                        ////если попап вдруг уже спрятали, не надо его продолжать позиционировать
                        if (ConnectionSettingToolTip.Visibility != Visibility.Visible)
                        {
                            return;
                        }

                        var but = ConnectionSettingToolTip.Tag as Button;
                        if (but == null)
                        {
                            return;
                        }

                        var pos = but.TranslatePoint(new Point(0, 0), this);
                        var x = pos.X;
                        var y = pos.Y;
                        // A measured height is trusted only if it is positive, not NaN and below
                        // 1000. Otherwise the declared Height is tried, and then the same fixed
                        // per-Tag offsets as in the first pass. For example, ActualHeight 150 with
                        // the button at y 300 gives y = 150.
                        var h = ConnectionSettingToolTip.ActualHeight;
                        if (h > 0 && !double.IsNaN(h) && h < 1000)
                        {
                            y -= h;
                        }
                        else
                        {
                            h = ConnectionSettingToolTip.Height;
                            if (h > 0 && !double.IsNaN(h) && h < 1000)
                            {
                                y -= h;
                            }
                            else if ((int)but.Tag == -1)
                            {
                                y -= 158.39;
                            }
                            else if ((int)but.Tag == 0)
                            {
                                y -= 126.47;
                            }
                            else if ((int)but.Tag == 1)
                            {
                                y -= 200.31;
                            }
                            else
                            {
                                y -= 200.31;
                            }
                        }

                        x -= 170;
                        if (x < 10)
                        {
                            x = 10;
                        }

                        if (y < 10)
                        {
                            y = 10;
                        }

                        ConnectionSettingToolTip.Margin = new System.Windows.Thickness(x, y, 0, 0);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogException(ex, "dfjfvdfk");
                    }
                });
            });
        }

        /// <summary>
        /// Gaining and losing focus on the IP box both make the same ShowImportantTooltips(false)
        /// call.
        /// </summary>
        private void tbIp_LostFocus(object sender, RoutedEventArgs e)
        {
            ShowImportantTooltips(false);
        }

        private void tbIp_GotFocus(object sender, RoutedEventArgs e)
        {
            ShowImportantTooltips(false);
        }

        /// <summary>
        /// Statistics are reset before the new alternative format is applied. A null event argument
        /// passes null items instead of throwing.
        /// </summary>
        private void cbAltStreamFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetStatisticHolder();

            OnSelectedStreamFormatChanged(e?.AddedItems, false);
        }

        /// <summary>
        /// The reused _mainStreamOptions control first gets its profiles refreshed from a new
        /// ChannelConnectionSettings built from _chDef. It is then shown inside a modal,
        /// non-resizable window.
        /// </summary>
        private void MainStreamVideoOptionsBtn_Click(object sender, RoutedEventArgs e)
        {
            _mainStreamOptions.UpdateProfiles(new ChannelConnectionSettings(_chDef), StreamTypes.Main);

            var wnd = new Window
            {
                Title = ChannelSettingsEditorStrings.VideoStreamAddionalOptions,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize
            };
            var dlg = new SelectActionTemplate
            {
                Title = ChannelSettingsEditorStrings.VideoStreamAddionalOptions,
                SubTitle = ChannelSettingsEditorStrings.MainStreamVideoLabel,
                TemplateContent = _mainStreamOptions
            };
            wnd.Content = dlg;

            // Setting the owner is best effort. If no ancestor window is found, the dialog still
            // opens, centred on the screen.
            try
            {
                wnd.Owner = AncestorHelper.FindAncestor<Window>(this);
            }
            catch(Exception)
            {
                // ignored
            }

            wnd.ShowDialog();
            
            // A WPF element can have only one logical parent. Detaching the shared options control
            // from both the window and the template lets the next click host it again.
            wnd.Content = null;
            dlg.TemplateContent = null;
            ClearPreview(false);
        }

        /// <summary>
        /// Mirrors the main-stream options handler for the alternative stream, using the separate
        /// _altStreamOptions control instance.
        /// </summary>
        private void AltStreamVideoOptionsBtn_Click(object sender, RoutedEventArgs e)
        {
            _altStreamOptions.UpdateProfiles(new ChannelConnectionSettings(_chDef), StreamTypes.Alternative);

            var wnd = new Window
            {
                Title = ChannelSettingsEditorStrings.VideoStreamAddionalOptions,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize
            };
            var dlg = new SelectActionTemplate
            {
                Title = ChannelSettingsEditorStrings.VideoStreamAddionalOptions,
                SubTitle = ChannelSettingsEditorStrings.AltStreamVideoLabel,
                TemplateContent = _altStreamOptions
            };
            wnd.Content = dlg;
            
            try
            {
                wnd.Owner = AncestorHelper.FindAncestor<Window>(this);
            }
            catch(Exception)
            {
                // ignored
            }

            wnd.ShowDialog();

            wnd.Content = null;
            dlg.TemplateContent = null;
            ClearPreview(false);
        }

        /// <summary>
        /// Switches the channel to registrator-only mode, which turns off local archiving and
        /// analysis. A user click, with a CheckBox as sender, must be confirmed first, and
        /// declining unchecks the box again.
        /// </summary>
        private void cbIsOnlyRegistratorChannel_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_chDef != null)
                {
                    if (sender is CheckBox && !GUIcommon.ConfirmDlg(this, ChannelSettingsEditorStrings.IsOnlyRegistratorChannelConfirmation))
                    {
                        CbIsOnlyRegistratorChannel.IsChecked = false;
                        return;
                    }
                        // The model is changed directly, so UpdateTarget pushes the new false
                        // values into the archive and motion-detector checkboxes.
                        _chDef.ArchiveEnabled = false;
                        ChbArcEnabled.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateTarget();
                        _chDef.IsMotionDetectorEnabled = false;
                        ChbMDenabled.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateTarget();
                        // Attached analysts are cleared. The five settings expanders are disabled
                        // and collapsed so those settings cannot be edited in this mode.
                        _chDef.AttachedAnalystsForEditing.Clear();
                        ExpRecArchiveSettings.IsEnabled = false;
                        ExpAnalyzeSetting.IsEnabled = false;
                        ExpTours.IsEnabled = false;
                        ExpSheduler.IsEnabled = false;
                        ExpEventProcessorsSettings.IsEnabled = false;
                        ExpRecArchiveSettings.IsExpanded = false;
                        ExpAnalyzeSetting.IsExpanded = false;
                        ExpTours.IsExpanded = false;
                        ExpSheduler.IsExpanded = false;
                        ExpEventProcessorsSettings.IsExpanded = false;

                        _chDef.IsOnlyRegistratorChannel = true;
                        // With a device archive in use, synchronization is disabled while the
                        // channel is registrator-only.
                        if (_chDef.IsUseDeviceArchive)
                            CbDeviceArchiveSynchronization.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, "fdsikfdfdkfd");
            }
        }

        /// <summary>
        /// Re-enables the five expanders and, with a device archive, the synchronization checkbox.
        /// The archive, motion-detector and analyst values cleared by the Checked handler stay as
        /// they are.
        /// </summary>
        private void cbIsOnlyRegistratorChannel_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_chDef != null)
                {
                    ExpRecArchiveSettings.IsEnabled = true;
                    ExpAnalyzeSetting.IsEnabled = true;
                    ExpTours.IsEnabled = true;
                    ExpSheduler.IsEnabled = true;
                    ExpEventProcessorsSettings.IsEnabled = true;
                    if (_chDef.IsUseDeviceArchive)
                        CbDeviceArchiveSynchronization.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, "kuyagw3r87aw3");
            }
        }

        /// <summary>
        /// The port setup window is owned by this editor's window and takes its title. This editor
        /// is passed in, since the class implements the checker factory and the port-description
        /// provider.
        /// </summary>
        private void bSetupNetworkPorts_Click(object sender, RoutedEventArgs e)
        {
            var wnd = AncestorHelper.FindAncestor<Window>(this);
            var networkPortsSetupWindow = new NetworkPortsSetupWindow
            {
                Title = wnd.Title,
                Owner = wnd
            };
            var portDescrions = ConstructPortsDesciptions(false);
            networkPortsSetupWindow.Initialize(this, portDescrions);
            // Each PortsSaved event writes the saved ports straight into _chDef.
            networkPortsSetupWindow.PortsSaved += (s, a) =>
                {
                    _chDef.ExternalNetworkPorts = a.Value;
                };
            networkPortsSetupWindow.ShowDialog();
        }
        
        /// <summary>
        /// Unchecking the motion detector also unchecks analyst plugins and the camera-side motion
        /// detector. The DataContext check skips this while nothing is bound.
        /// </summary>
        private void ChbMDenabled_OnUnchecked(object sender, RoutedEventArgs e)
        {                
            if(DataContext == null)
                return;

            if (ChbMDenabled != null && CbUseAnalystsPlugins != null && CbUseAnalystsPlugins.IsChecked == true)
            {
                CbUseAnalystsPlugins.IsChecked = false;
            }
            if (_chDef != null)
            {
                ChbCamMDenabled.IsChecked = false;
            }
        }

        /// <summary>
        /// Shows a checkable menu of sound capture devices below the clicked button. The transmit
        /// toggle is reset first. With no devices, no menu opens.
        /// </summary>
        private void bTransmitSoundPopupMenu_Click(object sender, RoutedEventArgs e)
        {
            BTransmitSound.IsChecked = false;

            var devices = SoundCapturer.GetAvailableDevices();
            // The enumeration is materialized once unless it already is an array, so Any and the
            // loop do not enumerate the devices twice.
            var deviceDescriptionses = devices as DeviceDescription[] ?? devices.ToArray();
            if (!deviceDescriptionses.Any())
                return;

            var button = sender as Button;

            var cntMenu = new ContextMenu();
            foreach (var device in deviceDescriptionses)
            {
                // An item shows as checked when its driver GUID equals the preferred capture
                // device. Clicking an item stores that GUID as the new preference.
                var item = new MenuItem
                {
                    IsCheckable = true,
                    IsChecked = device.DriverGuid == GUIcommon.SoundCaptureDevicePreferredId,
                    Header = device.Description,
                    Tag = device.DriverGuid
                };

                item.Click += (snd, args) => 
                {
                    GUIcommon.SoundCaptureDevicePreferredId = (Guid)((MenuItem) snd).Tag;
                }; 
                cntMenu.Items.Add(item);
            }

            cntMenu.Placement = PlacementMode.Custom;
            // The placement point is the button's bottom-left corner, translated into this
            // control's coordinates because PlacementTarget is this. Without a button, null is
            // returned.
            cntMenu.CustomPopupPlacementCallback = (objectSize, targetSize, offset) =>
            {
                if (button != null)
                {
                    var point = button.TransformToAncestor(this).Transform(new Point(0.0, button.ActualHeight));
                    var placement = new CustomPopupPlacement(point, PopupPrimaryAxis.None);
                    return new[] { placement };
                }
                return null;
            };
            cntMenu.PlacementTarget = this;
            cntMenu.IsOpen = true;
        }

        /// <summary>
        /// Toggling sound transmission clears the preview and asks the owner to refresh it through
        /// RefreshDelegate.
        /// </summary>
        private void ChbIsSoundTransmitOn_OnClick(object sender, RoutedEventArgs e)
        {
            ClearPreview(true);
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Same as the sound-transmit toggle, but statistics are reset first as well.
        /// </summary>
        private void ChbIsIOOn_OnClick(object sender, RoutedEventArgs e)
        {
            ResetStatisticHolder();
            ClearPreview(true);
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        private void CbIsMultiChannelServer_OnClick(object sender, RoutedEventArgs e)
        {
            ClearPreview(true);
            RefreshDelegate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns a tooltip warning when the analysis stream choice does not match the analysis
        /// features in use, or an empty string otherwise. No warning is given without a channel or
        /// device type.
        /// </summary>
        private string ChannelAnalyseStreamTypeWarning()
        {
            var retval = string.Empty;
            if (_chDef == null || _chDef.DevTypeId == Guid.Empty)
            {
                return string.Empty;
            }
            const long osdCapability = 4L;
            var capsValue = CameraServiceFactory.GetInstance().DevTypes[_chDef.DevTypeId].Capabilities;
            // The check applies only when the alternative stream is used and capability bit 4 is
            // set. For example, capabilities 6 pass because 6 & 4 = 4, while 3 gives 0 and no
            // warning.
            if (_chDef.UseAlternativeStream &&
                (((long)capsValue & osdCapability) != 0))
            {
                // On the main stream, the warning appears when none of interactive search, face
                // detection or attached analysts is used. On the alternative stream, it appears
                // when any of them is used.
                if (_chDef.AnalyseStreamType == StreamTypes.Main)
                {
                    if (!_chDef.IsInteractiveSearchEnabled &&
                        !_chDef.IsFaceDetectorEnabled &&
                        !_chDef.IsAttachedAnyAnalyst())
                    {
                        retval = ChannelSettingsEditorStrings.TooltipWarningWrongMain;
                    }
                }
                else
                {
                    if (_chDef.IsInteractiveSearchEnabled ||
                        _chDef.IsFaceDetectorEnabled ||
                        _chDef.IsAttachedAnyAnalyst())
                    {
                        retval = ChannelSettingsEditorStrings.TooltipWarningWrongAlt;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Each time the analysis section expands with a warning pending, earlier balloon tips are
        /// hidden and the list is cleared. A new balloon is then anchored to the analysis stream
        /// combo.
        /// </summary>
        private void ExpAnalyzeSetting_OnExpanded(object sender, RoutedEventArgs e)
        {
            if (_chDef == null)
            {
                return;
            }

            var warning = ChannelAnalyseStreamTypeWarning();
            if (string.IsNullOrEmpty(warning) == false)
            {
                foreach (var tip in _tips)
                {
                    if (tip != null)
                        BalloonTip.TryHide(tip);
                }
                _tips.Clear();

                // Hovering over the balloon locks the parent editor's changed-stream warning, and
                // leaving the balloon unlocks it. Failures are only logged.
                RoutedEventHandler onMouseEnter = (s, ev) =>
                {
                    try
                    {
                        AncestorHelper.FindAncestor<ChannelsConfigEditor>(this)?.ShowChangedStreamSettingsWarningLock();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogException(ex, "fguibgfmbfgklkb");
                    }
                };
                RoutedEventHandler onMouseLeave = (s, ev) =>
                {
                    try
                    {
                        AncestorHelper.FindAncestor<ChannelsConfigEditor>(this)?.ShowChangedStreamSettingsWarningUnlock();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogException(ex, "gttffgtfguibgfmbfgklkb");
                    }
                };
                _tips.Add(BalloonTip.TryShow(CbAnalyseStreamTypes, warning, SystemIcons.Information, 500, 7000, CanShowImportantTooltips,
                    (RoutedEventHandler)onMouseEnter, onMouseLeave));
            }
        }

        /// <summary>
        /// Handles both check and uncheck of the talk button. Without a configured channel and a
        /// checked button, transmission stops and the caption resets.
        /// </summary>
        private void bTransmitSound_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            var isAudioDataAvailable = _chDef != null && BTransmitSound.IsChecked == true && _chDef.IsConfigured;

            if (!isAudioDataAvailable)
            {
                AiSoundWave.IsWorking = false;
                _outputSoundTransmiter.StopTransmitSound();
                BTransmitSoundCaption.Text = ChannelSettingsEditorStrings.SoundTransmitTest;
                return;
            }

            try
            {
                // Codec detection reinitializes the transmitter for the current preview channel
                // inside a progress dialog. The dialog is shown after 500 of delay.
                using (var wd = new WaitDialog(this, 
                    ChannelSettingsEditorStrings.SoundCodecDetecting,
                    host =>
                    {
                        _outputSoundTransmiter.Reintialize(_chDef, _channelMainPreview?.CurChannel, false, false);
                        return null;
                    }, false, WaitDialogStyle.Progress, 500))
                {
                    wd.Run();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, "Ошибка при определении кодека для передачи звука");
                BTransmitSound.IsChecked = false;
                return;
            }
            
            _outputSoundTransmiter.StartTransmitSound();
            BTransmitSoundCaption.Text = ChannelSettingsEditorStrings.Talk;
            AiSoundWave.IsWorking = true;
        }

        /// <summary>
        /// Index 0 means the main stream and any other index means the alternative. Choosing main
        /// forces AllowChangeArchiveStream off and refreshes its checkbox, since the model was set
        /// directly.
        /// </summary>
        private void cbArchiveStreamTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_chDef != null)
            {
                var mainIsSelected = (CbArchiveStreamTypes.SelectedIndex == 0);
                _chDef.ArchiveStreamType = mainIsSelected ? StreamTypes.Main : StreamTypes.Alternative;
                if (mainIsSelected)
                {
                    _chDef.AllowChangeArchiveStream = false;
                    AllowChangeArchiveStreamCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty)
                        .UpdateTarget();
                }
            }
            // Visibility is updated even without a channel, in which case both FPS boxes and the
            // help button are collapsed.
            ChangeArchiveAdvancedSettingsVisibility();
            SetArchiveThinningHelpButtonVisibility();
        }

        private void SetArchiveThinningHelpButtonVisibility()
        {
            if (_chDef == null)
            {
                ArchiveThinningH264HelpButton.Visibility = Visibility.Collapsed;
                return;
            }

            // The thinning help button is shown only when the archived stream is not MJPEG.
            ArchiveThinningH264HelpButton.Visibility = _chDef.IsArchivingStreamMjpeg()
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        /// <summary>
        /// Exactly one FPS filter box is visible: the MJPEG box when the archived stream is MJPEG,
        /// otherwise the H.264 box. The change-stream checkbox is hidden while the main stream is
        /// archived.
        /// </summary>
        private void ChangeArchiveAdvancedSettingsVisibility()
        {
            if (_chDef == null)
            {
                FilterFpsH264TextBox.Visibility = Visibility.Collapsed;
                FilterFpsMjpegTextBox.Visibility = Visibility.Collapsed;
                return;
            }

            var mainIsSelected = (CbArchiveStreamTypes.SelectedIndex == 0);
            AllowChangeArchiveStreamCheckBox.Visibility =
                mainIsSelected ? Visibility.Collapsed : Visibility.Visible;
            if(!_chDef.IsArchivingStreamMjpeg())
            {
                FilterFpsH264TextBox.Visibility = Visibility.Visible;
                FilterFpsMjpegTextBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                FilterFpsMjpegTextBox.Visibility = Visibility.Visible;
                FilterFpsH264TextBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Opens the camera's address over http. A specific browser executable is tried first. If
        /// that throws, the URL itself is passed to Process.Start so the shell picks a handler.
        /// Both failures are logged.
        /// </summary>
        private void bOpenInBrowser_Click(object sender, RoutedEventArgs e)
        {
            string url = $"http://{_chDef.Ip}";
            try
            {
                System.Diagnostics.Process.Start("iexplore.exe", url);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, string.Empty);
                try
                {
                    System.Diagnostics.Process.Start(url);
                }
                catch (Exception exx)
                {
                    ExceptionHandler.LogException(exx, string.Empty);
                }
            }
        }

        private void cbCameraPosition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so the guard keeps the _camPositions
            // lookup in range.
            if (_chDef != null && CbCameraPositions.SelectedIndex >= 0)
            {
                _chDef.CameraPositionIndex = (int)_camPositions[CbCameraPositions.SelectedIndex].Cps;
            }
        }

        /// <summary>
        /// Each combo item's Tag holds a PanoramicMode, which is stored on the channel. An
        /// area-number mode binds the area box two-way to its AreaNumber. Any other mode, or an
        /// empty selection, unbinds the box, disables it and resets its text to 1.
        /// </summary>
        private void cbPanoramaMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var mode = (PanoramicMode)((ComboBoxItem)e.AddedItems[0]).Tag;
                _chDef.PanoramicMode = mode;

                if (mode is PanoramicModeAreaNumber)
                {
                    SpAreaNum.IsEnabled = true;
                    var binding = new Binding
                    {
                        Source = mode,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("AreaNumber")
                    };
                    
                    TbAreaNum.SetBinding(TextBox.TextProperty, binding);
                }
                else
                {
                    SpAreaNum.IsEnabled = false;
                    BindingOperations.ClearBinding(TbAreaNum, TextBox.TextProperty);
                    TbAreaNum.Text = 1.ToString(CultureInfo.InvariantCulture);
                }
            }
            else
            {
                SpAreaNum.IsEnabled = false;
                BindingOperations.ClearBinding(TbAreaNum, TextBox.TextProperty);
                TbAreaNum.Text = 1.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// When mode switching is unsupported, the channel falls back to an area-number mode
        /// starting at 1. The old binding is cleared before the box is bound to that mode.
        /// </summary>
        private void cbPanoramicCamera_Checked(object sender, RoutedEventArgs e)
        {
            if (!_panoramicModeChangeSupports)
            {
                if (_chDef.PanoramicMode == null)
                    _chDef.PanoramicMode = new PanoramicModeAreaNumber(1);

                SpAreaNum.IsEnabled = true;
                var binding = new Binding
                {
                    Source = _chDef.PanoramicMode,
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath("AreaNumber")
                };
                BindingOperations.ClearBinding(TbAreaNum, TextBox.TextProperty);
                TbAreaNum.SetBinding(TextBox.TextProperty, binding);
                return;
            }

            // When modes can be switched but none is set, the first combo entry is selected.
            if (_chDef.PanoramicMode == null)
                CbPanoramaMode.SelectedIndex = 0;
        }
    }
}
