/*
 * Runs the live preview and test cycle for one channel in the settings editor, and also edits the
 * channel's motion-detection zones and perspective settings. StreamQuery clears any earlier
 * preview and diagnostics and, when the bound channel has a device type and a selected stream
 * format, calls StartPreview. StartPreview builds the main viewer, and the alternative viewer if
 * enabled, then attaches sound, motion-detection and IO frame reception; ClearPreview,
 * ClearMainPreview and ClearAlternativePreview undo this. Camera events go to the diagnostics
 * collector. ShowChangedStreamSettingsWarning builds a balloon asking for a test, disables the
 * editor body and hides other balloons. A data-context change resets state, then on a later
 * dispatcher pass rebinds _chDef and wires the change handlers once.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Events;
using Gardalor.Analysis;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Configurator.Diagnostic;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.TabCameras;
using ILoggable = Gardalor.IMcLoggable;
using GUISDK.Helpers;
using ChannelSettingsEditorStrings = Localization.Strings.Configurator.ChannelSettingsEditor;

#endregion

namespace Configurator
{
    // ReSharper disable once RedundantNameQualifier
    internal partial class ChannelSettingsEditor : System.Windows.Controls.UserControl, ILoggable, IDisposable, INetworkPortAvailabilityCheckerFactory,
        INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        #region Methods

        /// <summary>
        ///     Показывает предупреждение, о том что нужно протестировать канал, если изменился важный параметр
        /// </summary>
        public void ShowChangedStreamSettingsWarning()
        {
            // The whole build runs in one try; on any failure the catch logs, resets the warning
            // state and calls the same handler as the balloon's main button, with this control as
            // sender.
            try
            {
                // This flag is set and cleared by the "don't show again" checkbox built further
                // down, so once the user ticks it, later calls return at once.
                if (ShowChangedStreamSettingsWarningDontShowAgain)
                {
                    return;
                }

                _allowShowImportantTooltips = false;
                // Only the connection and data-flow sections stay expanded; every other section is
                // collapsed before the balloon is shown.
                ExpConSettings.IsExpanded = true;
                ExpDataFlowSettings.IsExpanded = true;
                ExpRecArchiveSettings.IsExpanded = false;
                ExpAnalyzeSetting.IsExpanded = false;
                ExpTours.IsExpanded = false;
                ExpSheduler.IsExpanded = false;
                ExpEventProcessorsSettings.IsExpanded = false;
                ExpScenarySettings.IsExpanded = false;

                ConnectionSettingToolTip.SetIcon(System.Drawing.SystemIcons.Information);
                ConnectionSettingToolTip.SetIconSize(24.0, true);
                // The balloon's Tag holds the query button. The button's own Tag receives a
                // numeric code below for the message chosen. UserPanel is emptied so repeated
                // calls do not stack old content.
                ConnectionSettingToolTip.Tag = BStreamQuery;
                ConnectionSettingToolTip.UserPanel.Children.Clear();

                System.Windows.Controls.DockPanel dp = new DockPanel {HorizontalAlignment = HorizontalAlignment.Stretch};

                System.Windows.Controls.TextBlock tbt = new TextBlock
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    TextWrapping = TextWrapping.Wrap,
                    VerticalAlignment = VerticalAlignment.Top,
                    TextAlignment = TextAlignment.Left,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // All three parts must hold: the alternative resolution is bigger than the main
                // one, it may be shown, and it has not been shown yet. If any part is false, one
                // of the test messages is chosen instead.
                bool isWrongResolution = _chState.IsAltResolutionBiggerThanMain && _chState.IsAltResolutionBiggerThanMainCanShow
                                         && !_chState.IsAltResolutionBiggerThanMainShowed;
                // Cases are tried in order, and the code goes to BStreamQuery.Tag: -1 for wrong
                // resolution, 0 when no warning was shown yet, 1 for a main-stream test, 2 for an
                // alternative-stream test.
                if (isWrongResolution)
                {
                    BStreamQuery.Tag = -1;
                    tbt.Text = ChannelSettingsEditorStrings.TooltipWarningWrongResolution;
                }
                else if (!_chState.IsShowedWarning)
                {
                    BStreamQuery.Tag = 0;
                    tbt.Text = ChannelSettingsEditorStrings.TooltipWarningTestDualstream;
                }
                else if (!_chDef.UseAlternativeStream || (_chDef.UseAlternativeStream && !_chState.IsTestedMain))
                {
                    BStreamQuery.Tag = 1;
                    tbt.Text = ChannelSettingsEditorStrings.TooltipWarningTestMainStream;
                }
                else
                {
                    BStreamQuery.Tag = 2;
                    tbt.Text = ChannelSettingsEditorStrings.TooltipWarningTestAltStream;
                }

                DockPanel.SetDock(tbt, Dock.Top);
                dp.Children.Add(tbt);

                if (_chState.IsShowedWarning)
                {
                    try
                    {
                        var linkLabel = new System.Windows.Controls.Label
                                          {
                                              VerticalAlignment = VerticalAlignment.Center,
                                              HorizontalAlignment = HorizontalAlignment.Left
                                          };

                        Hyperlink hl = new Hyperlink();
                        hl.Inlines.Add(ChannelSettingsEditorStrings.TooltipWarningOpenInBrowserLink);
                        hl.NavigateUri = new Uri("http://" + _chDef.Ip);

                        // Opening first starts a browser executable named explicitly. If that
                        // throws, it logs and falls back to starting the bare URI, which leaves
                        // the choice of program to the shell. A second failure is only logged.
                        hl.Click += (s, e) =>
                                        {
                                            Hyperlink link = e.Source as Hyperlink;

                                            if (link != null)
                                            {
                                                string uri = link.NavigateUri.ToString();

                                                try
                                                {
                                                    System.Diagnostics.Process.Start("iexplore.exe", uri);
                                                }
                                                catch (Exception lex)
                                                {
                                                    ExceptionHandler.LogException(lex, string.Empty);
                                                    try
                                                    {
                                                        System.Diagnostics.Process.Start(uri);
                                                    }
                                                    catch (Exception exception)
                                                    {
                                                        ExceptionHandler.LogException(exception, string.Empty);
                                                    }
                                                }
                                            }
                                        };
                        linkLabel.Content = hl;

                        DockPanel.SetDock(linkLabel, Dock.Top);
                        dp.Children.Add(linkLabel);
                    }
                    catch (Exception linkException)
                    {
                        ExceptionHandler.LogException(linkException, "didfjkkfgkdfkkdf");
                    }
                }

                // The checkbox sets the property tested at the top of this method in both
                // directions. A throwing setter is logged, and the checkbox stays in its new
                // visual state.
                System.Windows.Controls.CheckBox dontShowAgainCheckBox = new CheckBox
                                            {
                                                Content = ChannelSettingsEditorStrings.TooltipWarningDontShowAgaintCB,
                                                VerticalContentAlignment = VerticalAlignment.Center,
                                                FontSize = 11,
                                                Margin = new Thickness(0, 5, 0, 0),
                                                ToolTip = ChannelSettingsEditorStrings.TooltipWarningDontShowAgaintTextDlg
                                            };
                dontShowAgainCheckBox.Checked += (s, a) =>
                                      {
                                          try
                                          {
                                              ShowChangedStreamSettingsWarningDontShowAgain = true;
                                          }
                                          catch (Exception lex)
                                          {
                                              ExceptionHandler.LogException(lex, "mkdfjutrutgfkk");
                                          }
                                      };
                dontShowAgainCheckBox.Unchecked += (s, a) =>
                                        {
                                            try
                                            {
                                                ShowChangedStreamSettingsWarningDontShowAgain = false;
                                            }
                                            catch (Exception lex)
                                            {
                                                ExceptionHandler.LogException(lex, "mkdfjutrutgfkk");
                                            }
                                        };
                DockPanel.SetDock(dontShowAgainCheckBox, Dock.Top);
                dp.Children.Add(dontShowAgainCheckBox);


                System.Windows.Controls.StackPanel buttonsPanel = new StackPanel
                                               {
                                                   Margin = new Thickness(0, 5, 0, 0),
                                                   Orientation = Orientation.Horizontal,
                                                   HorizontalAlignment = HorizontalAlignment.Center
                                               };

                // IsDefault lets Enter trigger this button. Its click handler is the same for
                // every message; only the caption differs: the wrong-resolution OK text, or the
                // first-test text while no warning was shown, or the frames-test text after that.
                // The value 30 is passed as the format argument in each case.
                _connectionSettingTooltipBtn = new System.Windows.Controls.Button
                {
                    IsDefault = true,
                    Margin = new Thickness(6, 0, 6, 0),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Padding = new Thickness(20, 2, 20, 2),
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                _connectionSettingTooltipBtn.Click += ConnectionSettingToolTipQueryStreamBtnClick;
                _connectionSettingTooltipBtn.Content = !isWrongResolution
                                           ? string.Format(!_chState.IsShowedWarning
                                                ? ChannelSettingsEditorStrings.TooltipWarningTestBtn
                                                : ChannelSettingsEditorStrings.TooltipWarningTestFramesBtn,
                                                30)
                                           : string.Format(ChannelSettingsEditorStrings.TooltipWarningWrongResolutionOk,
                                                30);
                buttonsPanel.Children.Add(_connectionSettingTooltipBtn);

                // The cancel button appears only for the test messages, not for the
                // wrong-resolution notice. Its handler resets the warning state and then runs the
                // same query handler.
                if (!isWrongResolution)
                {
                    _connectionSettingTooltipCancelBtn = new Button
                    {
                        Margin = new Thickness(6, 0, 6, 0),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Padding = new Thickness(20, 2, 20, 2),
                        ToolTip = ChannelSettingsEditorStrings.TooltipWarningCancelBtnWarningDlg
                    };
                    _connectionSettingTooltipCancelBtn.Click += connectionSettingTooltipCancelBtn_Click;
                    _connectionSettingTooltipCancelBtn.Content =
                        ChannelSettingsEditorStrings.TooltipWarningTestCancelFramesBtn;
                    buttonsPanel.Children.Add(_connectionSettingTooltipCancelBtn);
                }

                DockPanel.SetDock(buttonsPanel, Dock.Top);
                dp.Children.Add(buttonsPanel);

                ConnectionSettingToolTip.UserPanel.Children.Add(dp);

                // While the balloon is open, the editor body is disabled. The nearest
                // ChannelsConfigEditor ancestor, when there is one, is asked to lock as well; with
                // no ancestor, only the local panel is disabled.
                MainStackPanel.IsEnabled = false;

                ChannelsConfigEditor cce = AncestorHelper.FindAncestor<ChannelsConfigEditor>(this);
                if (cce != null)
                {
                    cce.ShowChangedStreamSettingsWarningLock();
                }

                // Every other balloon in _tips is hidden and the list emptied, so this warning is
                // the only balloon left on screen.
                foreach (BalloonTip tip in _tips)
                {
                    if (tip != null)
                    {
                        BalloonTip.TryHide(tip);
                    }
                }

                _tips.Clear();

                // Stop before Start restarts the close timer's interval. Its Tag is stamped with
                // the current tick count at the moment the balloon appears.
                ConnectionSettingToolTip.ShowComponent(350);
                if (_closeTooltipTimer != null)
                {
                    _closeTooltipTimer.Stop();
                    _closeTooltipTimer.Tag = Environment.TickCount;
                    _closeTooltipTimer.Start();
                }

                // The buttons are set to the stopped-preview state, so the query button the
                // balloon is tied to is visible.
                BStop.Visibility = Visibility.Collapsed;
                BStreamQuery.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, "bfdfdgfdvfmfddfkmkd");
                // On a failure, the warning state is reset and the main-button handler runs
                // anyway, so the query path still proceeds after a broken balloon build.
                ShowChangedStreamWarningReset();
                ConnectionSettingToolTipQueryStreamBtnClick(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Does the same two steps as the failure path of ShowChangedStreamSettingsWarning, but
        /// passes the cancel button and its event args through.
        /// </summary>
        private void connectionSettingTooltipCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowChangedStreamWarningReset();
            ConnectionSettingToolTipQueryStreamBtnClick(sender, e);
        }

        public IMcLogger LoggerInstance
        {
            // Every instance logs through the single shared ConfiguratorMain logger.
            get { return ConfiguratorMain.Logger; }
        }

        public string GetFormattedLogStr(string info)
        {
            // Log text is passed through unchanged, with no channel prefix added.
            return info;
        }

        /// <summary>
        /// Order matters here. _forbidClear is reset before the two clear calls, so with the
        /// default argument the connection-type text and frame queues are always wiped. Passing
        /// false keeps a set _forbidClear, and both clear calls then keep their text and queued
        /// frames.
        /// </summary>
        private void ClearPreview(bool isNeedForbidClearToFalse = true)
        {
            Diagnoster.Stop();
            if (isNeedForbidClearToFalse)
            {
                _forbidClear = false;
            }
            _soundStreamType = ChannelStreamTypes.None;

            ClearMainPreview();
            ClearAlternativePreview();

            BTransmitSound.IsChecked = false;
            // The handler is called directly after unchecking, because assigning false to a box
            // that is already unchecked raises no Unchecked event. This way the sound-off logic
            // runs every time.
            bTransmitSound_CheckedUnchecked(this, new RoutedEventArgs());

            try
            {
                BStreamQuery.Visibility = Visibility.Visible;
                BStop.Visibility = Visibility.Collapsed;
            }
            catch (Exception lex)
            {
                ExceptionHandler.LogException(lex, "flfvmdfkmdf");
            }

            // The zone and perspective editors are stopped too, since StartPreview starts their
            // video.
            ZoneEditor.StopVideo();
            PerspectiveEditor.StopVideo();
        }

        private void ClearMainPreview()
        {
            // With _forbidClear set, the connection-type text and queued single frames survive.
            // The viewer below is disposed either way.
            if (!_forbidClear)
            {
                TbMainConType.Text = string.Empty;

                if (_singleMainFrameQueue != null)
                {
                    _singleMainFrameQueue.Clear();
                }
            }

            // Motion-detection and IO frame reception are stopped before the viewer is disposed,
            // mirroring the starts in StartPreview. If CurChannel is null, ch is null and both
            // checks evaluate to false.
            if (_channelMainPreview != null)
            {
                SecChannel ch = _channelMainPreview.CurChannel?.ChDef;
                if (ch?.IsCamMDEnabled ?? false)
                {
                    _channelMainPreview.CurChannel.StopReceivingFrames(ChannelStreamTypes.MotionDetection);
                }
                if (ch?.IsIOProcessingOn ?? false)
                {
                    _channelMainPreview.CurChannel.StopReceivingFrames(ChannelStreamTypes.IO);
                }
            }

            if (_channelMainPreview != null)
            {
                _channelMainPreview.Dispose();
            }

            BorderChannelMainPreview.Child = null;
            BorderChannelMainPreview.Visibility = Visibility.Hidden;

            DetachSoundStream(ChannelStreamTypes.Main);
        }

        /// <summary>
        /// Same teardown for the alternative viewer. Motion-detection and IO reception are never
        /// started on it, so there is nothing to stop here.
        /// </summary>
        private void ClearAlternativePreview()
        {
            if (!_forbidClear)
            {
                TbAltConType.Text = string.Empty;
                _singleAltFrameQueue.Clear();
            }

            if (_channelAltPreview != null)
            {
                _channelAltPreview.Dispose();
            }

            BorderChannelAltPreview.Child = null;
            BorderChannelAltPreview.Visibility = Visibility.Hidden;

            DetachSoundStream(ChannelStreamTypes.Alternative);
        }

        /// <summary>
        /// Main and Alternative both clear the sound detector editor, but only when its distributer
        /// is initialized; every other stream type is ignored. Clearing either preview therefore
        /// clears the detector, whichever stream carried sound.
        /// </summary>
        private void DetachSoundStream(ChannelStreamTypes soundStreamTypes)
        {
            switch (soundStreamTypes)
            {
                case ChannelStreamTypes.Main:
                case ChannelStreamTypes.Alternative:
                    if (SoundDetectorEditor.DistributerInitialized)
                    {
                        SoundDetectorEditor.Clear();
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// The wait cursor is restored in finally, so it comes back even on the early return or an
        /// exception. Without a SecChannel in DataContext, nothing is changed.
        /// </summary>
        private void StreamQuery()
        {
            Cursor prev = Cursor;

            try
            {
                Cursor = Cursors.Wait;
                SecChannel ch = DataContext as SecChannel;
                if (ch == null)
                {
                    return;
                }

                // The old preview and diagnostics are cleared first, so repeated queries never
                // stack viewers or old diagnostic entries.
                ClearPreview();
			
			    Diagnoster.Clear();

                // A preview starts only for a channel with a device type whose main format is
                // selected, or whose alternative stream is enabled with a selected format. For
                // example, with the main format NotSelected and the alternative enabled and set,
                // it still starts.
                if (ch.DevTypeId != Guid.Empty)
                {
                    if (ch.MainStreamSettings.StreamFormat != VideoStreamFormats.NotSelected
                        || (ch.UseAlternativeStream && ch.AlternativeStreamSettings.StreamFormat != VideoStreamFormats.NotSelected))
                    {
                        StartPreview();

                        // The camera service is taken from the main viewer's current channel,
                        // which StartPreview has just set up. With a null service, no event
                        // handler is attached.
                        ICameraServiceProvider csp = _channelMainPreview.CurChannel.CameraService;

                        RaiseNetworkPortsDescriptionsChanged();

                        Diagnoster.Start();
                        BCamLog.IsEnabled = true;

                        if (csp != null)
                        {
                            csp.NewEvent += (s, a) =>
                            {
                                // Events that are already RawEvent are used as they are; otherwise
                                // the IpDeviceEvent is converted first.
                                RawEvent c = (a.Event as RawEvent) ?? (a.Event as IpDeviceEvent).Convert();
                                if (c != null)
                                {
                                    Diagnoster.ProcessEvent(c);
                                }

                                // An unauthorized-device event tears the preview down.
                                // Dispatcher.Invoke runs ClearPreview on the control's thread and
                                // blocks the thread that raised the event until it finishes.
                                if (c is DeviceUnauthorizedErrorEvent)
                                {
                                    Dispatcher.Invoke(
                                        new Action(
                                            () => { ClearPreview(); }));
                                }
                            };
                        }
                    }
                }

                // The buttons switch to the running state even when no preview was started above.
                try
                {
                    BStreamQuery.Visibility = Visibility.Collapsed;
                    BStop.Visibility = Visibility.Visible;
                }
                catch (Exception lex)
                {
                    ExceptionHandler.LogException(lex, "flfvmdfkmdf");
                }

                // Resetting this makes isWrongResolution false in ShowChangedStreamSettingsWarning
                // until the flag is set again.
                if (_chState != null)
                {
                    _chState.IsAltResolutionBiggerThanMain = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex, "Ошибка при тестировании камеры");
            }
            finally
            {
                Cursor = prev;
            }
        }

        /// <summary>
        /// The query is queued at the plugin dispatcher priority instead of running inside the
        /// click. The click returns at once, and the wait cursor is set once the queued call runs.
        /// </summary>
        private void bStreamQuery_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(StreamQuery), SDKCommon.DefaultPluginDispatcherPriority);
        }

        /// <summary>
        /// Timers are stopped and set to null, so the null checks in
        /// ShowChangedStreamSettingsWarning and the data-context handler skip them afterwards.
        /// </summary>
        public void Dispose()
        {
            Diagnoster.Dispose();
            _logWnd.Close();

            if (_checkResolutionTimer != null)
            {
                _checkResolutionTimer.Stop();
                _checkResolutionTimer = null;
            }
            if (_closeTooltipTimer != null)
            {
                _closeTooltipTimer.Stop();
                _closeTooltipTimer = null;
            }
            //Disable sound
            BTransmitSound.IsChecked = false;
            if (_channelMainPreview != null)
            {
                _channelMainPreview.Dispose();
            }
            if (_channelAltPreview != null)
            {
                _channelAltPreview.Dispose();
            }
            ZoneEditor.Dispose();
            PerspectiveEditor.Dispose();
            SoundDetectorEditor.Dispose();
            _tips?.Clear();
            if (_channelMainPreview != null)
            {
                _channelMainPreview.Dispose();
            }
            if (_channelAltPreview != null)
            {
                _channelAltPreview.Dispose();
            }

            // Handlers are detached from the checkboxes so the control's own methods are no longer
            // called through them.
            if (CbDeviceArchiveSynchronization != null)
            {
                CbDeviceArchiveSynchronization.Checked -= CbDeviceArchiveSynchronizationChecked;
                CbDeviceArchiveSynchronization.Unchecked -= CbDeviceArchiveSynchronizationUnchecked;
            }
            if (CbSoundDetector != null)
            {
                CbSoundDetector.Checked -= CbSoundDetector_Checked;
            }
        }

        /// <summary>
        /// The default name is formatted with the current zone count plus one; with two zones, the
        /// argument is 3. The zone goes to the bound channel when there is one, and always to the
        /// local _zones list.
        /// </summary>
        private void bAddMDZone_Click(object sender, RoutedEventArgs e)
        {
            SecChannel ch = DataContext as SecChannel;

            MDZoneDef mz = new MDZoneDef { Name = 
                string.Format(ChannelSettingsEditorStrings.ZoneDefaultName, _zones.Count + 1) };
            ch?.AddZone(mz);

            _zones.Add(mz);

            // Selecting the new zone fires lbZones_SelectionChanged, which points the zone editor
            // at it.
            LbZones.SelectedValue = mz;
        }

        /// <summary>
        /// At least one zone always remains: with a single zone, or with nothing selected, the
        /// click does nothing. After a removal, selection returns to the first zone.
        /// </summary>
        private void bDelDMZone_Click(object sender, RoutedEventArgs e)
        {
            SecChannel ch = DataContext as SecChannel;
            MDZoneDef mz = LbZones.SelectedItem as MDZoneDef;

            if (_zones.Count > 1 && mz != null)
            {
                ch?.RemoveZone(mz);
                _zones.Remove(mz);
				LbZones.SelectedIndex = 0;
            }
        }

        private void lbZones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a newly selected MDZoneDef changes the editor. A pure deselection leaves the
            // editor visible and bound to the previous zone.
            if ((e.AddedItems != null) && (e.AddedItems.Count > 0))
            {
                if (e.AddedItems[0] is MDZoneDef)
                {
                    ZoneEditor.Visibility = Visibility.Visible;
                    MDZoneDef mdz = (MDZoneDef)e.AddedItems[0];
                    ZoneEditor.DataContext = mdz;
                }
            }
        }

        private void cbPespectiveEditor_Checked(object sender, RoutedEventArgs e)
        {
            if (_chDef != null)
            {
                // Defaults are created only when none exist, so re-checking keeps earlier edits.
                // The values are X1 0.75, Y1 0, H1 0.25, X2 0.25, Y2 about 0.833 and H2 about
                // 0.167.
                if (_chDef.PerspectiveSettings == null)
                {
                    _chDef.PerspectiveSettings = new PerspectiveInitialiseSettings
                    {
                        X1 = 3 / 4.0,
                        Y1 = 0.0,
                        H1 = 1 / 4.0,
                        X2 = 1 / 4.0,
                        Y2 = 5 / 6.0,
                        H2 = 1 / 6.0
                    };
                }
                PerspectiveEditor.Settings = _chDef.PerspectiveSettings;
            }
        }

        private void cbPespectiveEditor_UnChecked(object sender, RoutedEventArgs e)
        {
            if (_chDef != null)
            {
                // Unchecking drops the settings entirely, so the next check starts again from the
                // defaults above.
                _chDef.PerspectiveSettings = null;
            }
        }

        /// <summary>
        /// The map is rebuilt from scratch for the bound device type. For each registered media
        /// stream, element 0 of SupportedDeviceParameters belongs to the main stream and element 1
        /// to the alternative, keyed by the stream's format. Null entries are skipped.
        /// </summary>
        private void BuildDeviceParametersMap()
        {
            _deviceParametersMap.Clear();
            if (_chDef != null && _chDef.DevTypeId != Guid.Empty)
            {
                // The indexer lookup throws if the device type is not registered. Dictionary.Add
                // below throws if two registrations share a stream format.
                foreach (MediaStream_RegInfo mrInfo in CameraServiceFactory.GetInstance().RtfrReferences[_chDef.DevTypeId].Values)
                {
                    if (mrInfo.Capabilities.SupportedDeviceParameters != null)
                    {
                        DeviceParameters[] params1 = mrInfo.Capabilities.SupportedDeviceParameters;
                        if (params1.Length > 0)
                        {
                            // For example, parameters [P, Null] put P into the main map under this
                            // format and leave the alternative map untouched.
                            if (params1[0] !=DeviceParameters.Null)
                            {
                                Dictionary<VideoStreamFormats, DeviceParameters> map;
                                // Each per-stream dictionary is created the first time a parameter
                                // for that stream type is found.
                                if (_deviceParametersMap.ContainsKey(StreamTypes.Main))
                                {
                                    map = _deviceParametersMap[StreamTypes.Main];
                                }
                                else
                                {
                                    map = new Dictionary<VideoStreamFormats, DeviceParameters>();
                                    _deviceParametersMap.Add(StreamTypes.Main, map);
                                }
                                map.Add(mrInfo.StreamFormat, params1[0]);
                            }
                            if (params1.Length > 1 && params1[1] !=DeviceParameters.Null)
                            {
                                Dictionary<VideoStreamFormats, DeviceParameters> map;
                                if (_deviceParametersMap.ContainsKey(StreamTypes.Alternative))
                                {
                                    map = _deviceParametersMap[StreamTypes.Alternative];
                                }
                                else
                                {
                                    map = new Dictionary<VideoStreamFormats, DeviceParameters>();
                                    _deviceParametersMap.Add(StreamTypes.Alternative, map);
                                }
                                map.Add(mrInfo.StreamFormat, params1[1]);
                            }
                        }
                    }
                }
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The synchronous part detaches the old channel, unticks ping, clears diagnostics and
            // hides the log window. Everything else is queued so it runs after the data-context
            // update has finished.
            _chDef = null;
            UsePing.IsChecked = false;
            Diagnoster.Clear();
            _logWnd.Hide();
            BCamLog.IsEnabled = false;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                ClearPreview();

                //Чтобы не вызывались всякие лишние события в течение обновления датаконтекста,
                //запрашиваем канал из датаконтекста в самом конце.
                _chDef = (SecChannel) DataContext;

                if (_chDef != null)
                {
                    // The map is built only while empty, so it is filled for the first channel
                    // with a device type and kept after that.
                    if (_deviceParametersMap.Count == 0)
                    {
                        BuildDeviceParametersMap();
                    }

                    // When CheckResolution fails, the resolution timer is restarted with the
                    // current tick count in its Tag.
                    if (!CheckResolution())
                    {
                        if (_checkResolutionTimer != null)
                        {
                            _checkResolutionTimer.Stop();
                            _checkResolutionTimer.Tag = Environment.TickCount;
                            _checkResolutionTimer.Start();
                        }
                    }

                    ChbUseAltStream.IsChecked = _chDef.UseAlternativeStream;
                    // Index 0 stands for a Fast connection; any other connection type selects
                    // index 1.
                    CBConnectionType.SelectedIndex = (_chDef.ConnectionType == Gardalor.Config.ChannelConnectionType.Fast) ? 0 : 1;
                    
                    CbFoceSplitStreams.IsChecked = _chDef.ForceSplitStreams;

                    // The change handlers are attached once, on the first bound channel. After
                    // that only the UI values above are refreshed, and _chState is not reset
                    // again. Every handler runs checkChannelStateOnChanges.
                    if (isInitializing)
                    {
                        ConnectionSettingToolTip.TryHide();
                        TbIP.LostFocus += (a, b) => { checkChannelStateOnChanges(); };
                        TbHttpPort.LostFocus += (a, b) => { checkChannelStateOnChanges(); };

                        TbhttpsPort.LostFocus += (a, b) => { checkChannelStateOnChanges(); };
                        TbRtspPort.LostFocus += (a, b) => { checkChannelStateOnChanges(); };
                        BrowseBtn.Click += (a, b) => { checkChannelStateOnChanges(); };
                        TbUser.LostFocus += (a, b) => { checkChannelStateOnChanges(); };
                        TbPass.LostFocus += (a, b) => { checkChannelStateOnChanges(); };
                        ChbUseAltStream.Checked += (a, b) => { checkChannelStateOnChanges(); };
                        ChbUseAltStream.Unchecked += (a, b) => { checkChannelStateOnChanges(); };
                        CBConnectionType.SelectionChanged += (a, b) => { checkChannelStateOnChanges(); };
                        CbFoceSplitStreams.Checked += (a, b) => { checkChannelStateOnChanges(); };
                        CbFoceSplitStreams.Unchecked += (a, b) => { checkChannelStateOnChanges(); };

                        CbModel.SelectionChanged += (a, b) => { checkChannelStateOnChanges(); };
                        TbMainStreamQueryString.LostFocus += (a, b) => { checkChannelStateOnChanges(); };
                        TbAltStreamQueryString.LostFocus += (a, b) => { checkChannelStateOnChanges(); };

                        //PerspectiveSettings
                        cbPespectiveEditor.Checked += (a, b) => { checkChannelStateOnChanges(); };
                        cbPespectiveEditor.Unchecked += (a, b) => { checkChannelStateOnChanges(); };

                        _chState.Reset(_chDef);

                        isInitializing = false;
                    }
                }

                // Sound transmission can be enabled only when at least one sound detector is
                // listed.
                BTransmitSound.IsEnabled = LbSoundDetectors.Items.Count > 0;
				
			    // Setting the index to -1 and back forces SelectionChanged to fire even when the
			    // model is unchanged. That includes the checkChannelStateOnChanges handler
			    // attached to CbModel.
			    int selIndex = CbModel.SelectedIndex;
                CbModel.SelectedIndex = -1;
                CbModel.SelectedIndex = selIndex;
            }),
            SDKCommon.DefaultPluginDispatcherPriority);
        }

        /// <summary>
        /// Order matters. The alternative viewer is created before StartSoundPreview, which may
        /// re-initialize it. Both viewers are initialized before GoToChannel, and the sound
        /// detector starts after GoToChannel.
        /// </summary>
        private void StartPreview()
        {
            SecChannel ch = DataContext as SecChannel;
            if (ch == null)
            {
                return;
            }

            // The init params carry the main-stream rotation mode and get dependencies injected
            // before the viewer is initialized with them. They are kept in a field because
            // StartSoundPreview initializes the viewer again with the same object.
            _mainConfiguratorRtViewerInitParams =
                new MainConfiguratorRtViewerInitParams(ConfiguratorMain.ChannelsConfigReader,
                    _chDef.MainStreamRotationMode);

            VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(_mainConfiguratorRtViewerInitParams);

            // Each preview viewer is created at 300 by 169 and replaces any child of its border.
            _channelMainPreview = new RtViewer { Height = 169, Width = 300 };
            _channelMainPreview.Initialize(_mainConfiguratorRtViewerInitParams);

            BorderChannelMainPreview.Child = null;
            BorderChannelMainPreview.Child = _channelMainPreview;
            BorderChannelMainPreview.Visibility = Visibility.Visible;

            if (ChbUseAltStream.IsChecked == true)
            {
                StartAltPreview();
            }

            if (ch.IsSoundOn)
            {
                StartSoundPreview(ch);
            }

            _channelMainPreview.GoToChannel(_chDef.Id);
            if (ChbUseAltStream.IsChecked == true)
            {
                _channelAltPreview.GoToChannel(_chDef.Id);
            }
            if (ch.IsSoundOn)
            {
                StartSoundDetector(ch);
            }

            // This runs after GoToChannel and works on the main viewer's CurChannel.
            // Motion-detection and IO reception start only when the channel enables them, matching
            // the stops in ClearMainPreview.
            _channelMainPreview.CurChannel.CommandProcessor = new ServerCommandProcessor(_channelMainPreview.CurChannel);
            if (ch.IsCamMDEnabled)
            {
                _channelMainPreview.CurChannel.StartReceivingFrames(ChannelStreamTypes.MotionDetection);
            }
            if (ch.IsIOProcessingOn)
            {
                _channelMainPreview.CurChannel.StartReceivingFrames(ChannelStreamTypes.IO);
            }

            // The perspective and zone editors get the channel's video here and are stopped again
            // in ClearPreview.
            PerspectiveEditor.StartVideo(_chDef);
            ZoneEditor.StartVideo(_chDef);
        }

        /// <summary>
        /// Sound goes to the main stream when the main format's capabilities include Main.
        /// Otherwise it goes to the alternative stream, if that is enabled and its format includes
        /// Alternative. If neither fits, nothing changes and _soundStreamType stays None.
        /// </summary>
        private void StartSoundPreview(SecChannel ch)
        {
            _soundStreamType = ChannelStreamTypes.None;

            SubStreamParameters ssp = null;
            // This indexer lookup throws for an unregistered device type or format. The exception
            // reaches the catch in StreamQuery, which logs it.
            MediaStream_RegInfo rInfo = CameraServiceFactory.GetInstance().RtfrReferences[ch.DevTypeId]
                [ch.MainStreamSettings.StreamFormat];
            if ((rInfo.Capabilities.SupportedStreamTypes & ChannelStreamTypes.Main) != 0)
            {
                ssp = ch.MainStreamSettings;
                _soundStreamType = ChannelStreamTypes.Main;
            }
            else if (ChbUseAltStream.IsChecked == true)
            {
                rInfo = CameraServiceFactory.GetInstance().RtfrReferences[ch.DevTypeId]
                    [ch.AlternativeStreamSettings.StreamFormat];
                if ((rInfo.Capabilities.SupportedStreamTypes & ChannelStreamTypes.Alternative) !=0)
                {
                    ssp = ch.AlternativeStreamSettings;
                    _soundStreamType = ChannelStreamTypes.Alternative;
                }
            }

            // The viewer carrying sound is re-initialized with the sound flag set. Then it gets
            // the channel's on/off state and volume, and its stream's connection type is shown as
            // text.
            if (ssp != null && (_soundStreamType == ChannelStreamTypes.Main))
            {
                _mainConfiguratorRtViewerInitParams.SetHasMainSoundStream(true);
                _channelMainPreview.Initialize(_mainConfiguratorRtViewerInitParams);

                _channelMainPreview.ApplyState(new VideoViewerState
                {
                    Config = new GridCellConfig
                    {
                        ChannelConfig = new GUIChannelConfig
                        {
                            SoundPlayer = new SoundPlayerConfig
                            {
                                IsEnabled = ch.IsSoundOn,
                                Volume = ch.SoundVolume
                            }
                        }
                    }
                });

                TbMainConType.Text = rInfo.ConnectionType.ToString();
            }
            else if (ssp != null && (_soundStreamType == ChannelStreamTypes.Alternative))
            {
                _altConfiguratorRtViewerInitParams.SetHasAltSoundStream(true);
                _channelAltPreview.Initialize(_altConfiguratorRtViewerInitParams);

                _channelAltPreview.ApplyState(new VideoViewerState
                {
                    Config = new GridCellConfig
                    {
                        ChannelConfig = new GUIChannelConfig
                        {
                            SoundPlayer = new SoundPlayerConfig
                            {
                                IsEnabled = ch.IsSoundOn,
                                Volume = ch.SoundVolume
                            }
                        }
                    }
                });

                TbAltConType.Text = rInfo.ConnectionType.ToString();
            }
        }

        /// <summary>
        /// Builds the alternative viewer the same way as the main one, with the alternative
        /// rotation mode, but without motion-detection, IO or sound setup.
        /// </summary>
        private void StartAltPreview()
        {
            _altConfiguratorRtViewerInitParams =
                new AltConfiguratorRtViewerInitParams(ConfiguratorMain.ChannelsConfigReader,
                    _chDef.AltStreamRotationMode);

            VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(_altConfiguratorRtViewerInitParams);

            _channelAltPreview = new RtViewer { Height = 169, Width = 300 };
            _channelAltPreview.Initialize(_altConfiguratorRtViewerInitParams);
        
            BorderChannelAltPreview.Child = null;
            BorderChannelAltPreview.Child = _channelAltPreview;
            BorderChannelAltPreview.Visibility = Visibility.Visible;
        }

        #endregion
    }
}
