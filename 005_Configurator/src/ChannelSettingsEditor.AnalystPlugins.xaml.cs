/*
 * Turns each analyst plugin definition into a list row: a checkbox that attaches the plugin to the
 * edited channel, plus optional settings and clear buttons that edit its stored settings. The
 * settings button reads the plugin's binary-serialized settings from the channel
 * (_chDef.AnalystsSettings) and the common config (_cmnConf.PluginSettings), and hands them to the
 * plugin with a SettingsHost and a frame distributor. It then writes whatever the plugin returns
 * back into those two dictionaries. Initialize stores the common config and server info that these
 * handlers and the visibility check rely on. The remaining methods decide whether the
 * changed-stream warning is due and handle the tooltip button that dismisses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Configurator.TabCameras.NetworkPortsSetup;
using AnalystPluginDefinition = global::PluginDefinition;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.IpDevices;
using Configurator.Diagnostic.StatisticCollector;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using SettingsHost = Configurator.TabCameras.TabAnalyze.SettingsHost;
using AppBuilderSdk;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for ChannelSettingsEditor.xaml
    /// </summary>
    internal partial class ChannelSettingsEditor
    {
        /// <summary>
        /// Отличие в коде в том, что Configurator загружает плагины не так как Operator.
        /// </summary>
        /// <param name="plugDef"> Настройки плагина. </param>
        /// <param name="analystCheckBoxes"> Чекбоксы во всем интерфейсе с таким же plugDef. </param>
        /// <param name="deserializeErr"> </param>
        /// <param name="serializeErr"> </param>
        private void ProcessAnalystPlugin(AnalystPluginDefinition plugDef, List<CheckBox> analystCheckBoxes, string deserializeErr, string serializeErr)
        {
            // Builds one row. The checkbox carries plugDef in Tag, and every handler below reads
            // the definition back from the sender's Tag. The checkbox is also appended to
            // analystCheckBoxes, so the caller's list holds every checkbox created for this
            // plugin.
            ListBoxItem plugUi = new ListBoxItem();
            StackPanel headerPanel = new StackPanel { Orientation = Orientation.Horizontal };
            CheckBox cb = new CheckBox { Margin = new Thickness(4), Tag = plugDef, Content = plugDef.Title };
            analystCheckBoxes.Add(cb);

            // Attaches the plugin GUID at most once, because the IndexOf == -1 guard prevents
            // duplicates. Null placeholders go into the channel and common settings dictionaries
            // only when no key exists, so blobs saved earlier survive a re-check. The common
            // placeholder is checked even when the GUID was already attached.
            cb.Checked += (sender, evargs) =>
            {
                // With no channel loaded, toggling the checkbox changes no configuration.
                if (_chDef == null) return;

                AnalystPluginDefinition anPluinDef = (AnalystPluginDefinition)((CheckBox)sender).Tag;

                if (_chDef.AttachedAnalystsForEditing.IndexOf(anPluinDef.PluginType.GUID) == -1)
                {
                    _chDef.AttachedAnalystsForEditing.Add(anPluinDef.PluginType.GUID);

                    if (!_chDef.AnalystsSettings.ContainsKey(anPluinDef.PluginType.GUID))
                    {
                        _chDef.AnalystsSettings.Add(anPluinDef.PluginType.GUID, null);
                    }
                }

                if (!_cmnConf.PluginSettings.ContainsKey(anPluinDef.PluginType.GUID))
                {
                    _cmnConf.PluginSettings.Add(anPluinDef.PluginType.GUID, null);
                }
            };

            // Only detaches the GUID; the stored blobs stay in both dictionaries. Re-checking the
            // box therefore restores the earlier settings untouched, thanks to the ContainsKey
            // guards in the Checked handler.
            cb.Unchecked += (sender, evargs) =>
            {
                if (_chDef == null) return;

                AnalystPluginDefinition anPluinDef = (AnalystPluginDefinition)((CheckBox)sender).Tag;

                _chDef.AttachedAnalystsForEditing.Remove(anPluinDef.PluginType.GUID);
            };

            
            Button settingsButton = null;
            Button clearSettingsButton = null;
            // Without ShowProperties both buttons stay null, and the row holds only the checkbox
            // (see the null test when the header is assembled).
            if (plugDef.ShowProperties)
            {
                clearSettingsButton = CreateClearSettingsButton(plugDef, cb);

                settingsButton = new Button { Margin = new Thickness(2, 2, 0, 2) };
                Image img = new Image { Source = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Images/settings.png") as ImageSource };
                settingsButton.Width = 20;
                settingsButton.Height = 20;
                settingsButton.Content = img;
                settingsButton.Tag = plugDef;
                settingsButton.ToolTip = Strings.Configurator.ChannelSettingsEditor.SettingsButtonHint;
                settingsButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                // Binding visiblity to whether the user selected analyst checkbox.
                Binding bind = new Binding { Source = cb, Mode = BindingMode.TwoWay,
                                             Path = new System.Windows.PropertyPath("IsChecked"),
                                             Converter = new BoolToVisibilityConverter()};
                // Visibility follows the checkbox's IsChecked through BoolToVisibilityConverter,
                // so the settings button is shown only while the analyst is attached.
                settingsButton.SetBinding(System.Windows.Controls.Button.VisibilityProperty, bind);

                // The style's trigger starts the storyboard whenever Visibility becomes Visible.
                // One iteration fades opacity from 1.0 to 0.1 in 1 s and back in 1 s
                // (AutoReverse), and RepeatBehavior(4) runs four iterations. That gives about 8 s
                // of blinking each time the analyst is checked, ending at opacity 1.0.
                if (plugDef.IsSettingsRequired)
                {
                    // If plugin state is obligatory, then show red blinking settings button.
                    System.Windows.Media.Animation.DoubleAnimation doubleAnimation = new System.Windows.Media.Animation.DoubleAnimation();
                    doubleAnimation.Duration = TimeSpan.FromSeconds(1);
                    doubleAnimation.RepeatBehavior = new System.Windows.Media.Animation.RepeatBehavior(4);
                    doubleAnimation.AutoReverse = true;
                    doubleAnimation.From = 1.0;
                    doubleAnimation.To = 0.1;
                    System.Windows.Media.Animation.Storyboard.SetTarget(doubleAnimation, settingsButton);
                    System.Windows.Media.Animation.Storyboard.SetTargetProperty(doubleAnimation, new System.Windows.PropertyPath(UIElement.OpacityProperty));
                    System.Windows.Media.Animation.Storyboard storyBoard = new System.Windows.Media.Animation.Storyboard();
                    storyBoard.Children.Add(doubleAnimation);

                    Style blinkedSettingsButtonStyle = new Style {
                        TargetType = typeof(Button),
                        Triggers =
                        {
                            new Trigger()
                            {
                                Property = Button.VisibilityProperty,
                                Value = Visibility.Visible,
                                EnterActions =
                                {
                                    new System.Windows.Media.Animation.BeginStoryboard() { Storyboard = storyBoard }
                                }
                            }
                        }
                    };
                    settingsButton.Style = blinkedSettingsButtonStyle;

                    // Replaces the generic hint set above with the obligatory-settings message.
                    settingsButton.ToolTip = Strings.Configurator.ChannelSettingsEditor.ModuleSettingsObligatory;
                }

                // Flow: deserialize the stored channel and general settings, choose the stream,
                // build the host and distributor, let the plugin edit the settings, then serialize
                // the result back.
                settingsButton.Click += (sender, evargs) =>
                {
                    if (_chDef == null) return;

                    AnalystPluginDefinition anPluinDef = (AnalystPluginDefinition)((Button)sender).Tag;

                    // Assigning both fields makes this struct local definitely assigned before it
                    // is passed to SetSettings.
                    Gardalor.PluginSettings pluginSettings;
                    pluginSettings.channelSpecificSettings = null;
                    pluginSettings.generalSettings = null;

                    var formatter = new BinaryFormatter();

                    // Null blobs (the placeholders added by the Checked handler) are skipped. If
                    // either Deserialize throws, the error is logged with deserializeErr and
                    // editing continues with whatever was read before the failure; for example,
                    // channel settings loaded and general settings still null.
                    try
                    {
                        byte[] chanSettingsMData;
                        if (_chDef.AnalystsSettings.TryGetValue(anPluinDef.PluginType.GUID, out chanSettingsMData) && chanSettingsMData != null)
                        {
                            var ms = new System.IO.MemoryStream(chanSettingsMData);
                            pluginSettings.channelSpecificSettings = formatter.Deserialize(ms);
                        }

                        // Reuses the same out variable, this time for the plugin's general
                        // settings in the common config.
                        if (_cmnConf.PluginSettings.TryGetValue(anPluinDef.PluginType.GUID, out chanSettingsMData) && chanSettingsMData != null)
                        {
                            var ms = new System.IO.MemoryStream(chanSettingsMData);
                            pluginSettings.generalSettings = formatter.Deserialize(ms);
                        }
                    }
                    catch (Exception e)
                    {
                        e.LogException(deserializeErr);
                    }


                    // Alt is chosen only when UseAlternativeStream is true and AnalyseStreamType
                    // is not Main. For example, UseAlternativeStream = false gives Main whatever
                    // AnalyseStreamType holds.
                    var streamType = ChannelStreamTypes.Main;
                    if (_chDef.UseAlternativeStream)
                    {
                        streamType = (_chDef.AnalyseStreamType == Gardalor.StreamTypes.Main)
                                        ? ChannelStreamTypes.Main : ChannelStreamTypes.Alt;
                    }
                    else
                    {
                        streamType = ChannelStreamTypes.Main;
                    }

                    var srv = _cmnConf.GetServerByChannel(_chDef.Id);

                    Gardalor.AuthInfo ai = Gardalor.AuthInfo.CreateFromStrings("", "");
                    string hostUrlString;

                    // The URL comes from the channel's own server when there is no configurator
                    // server info, or when that server's Id differs from ServerId (for example,
                    // srv.Id 2 vs ServerId 1). If srv is null in the first case, the URL is null.
                    // Otherwise the configurator's own credentials supply the URL.
                    if (_configuratorServerInfo == null || (srv != null && srv.Id != _configuratorServerInfo.ServerId))
                        hostUrlString = srv?.GetServerUrl();
                    else
                        hostUrlString = _configuratorServerInfo.credentials.GetServerUrl();

                    // Authentication uses the configurator's credentials whenever they exist, even
                    // when the URL was taken from another server; otherwise it uses empty strings.
                    if (_configuratorServerInfo != null)
                        ai = _configuratorServerInfo.credentials.ToAuthInfo();
                    
                    var chanInfo = new HostChannelInfo(_chDef,          // ChannelSecDescript
                                                       _cmnConf.ChannelsConfig.RootSecObject);  // ChannelsHubSecDescript
                    var settingsHost = new SettingsHost(hostUrlString, ai, // for editor
                                                        anPluinDef.PluginType.GUID,
                                                        chanInfo, _cmnConf);
                    // The decoding output is keyed by the settings host's Id and carries the
                    // channel's additional decoding info.
                    var chout = new Gardalor.FrameDecodingOutput(settingsHost.Id, Gardalor.VideoRequiredTypes.all, 1);
                    chout.RgbDescr.AdditionalDecodingInfo = _chDef.GetAdditionalDecodingInfo();
                    var frameProccessingSvc = ConfiguratorMain.FrameDecodingService;
                    // The distributor is disposed when this block ends, so it exists only while
                    // the SetSettings calls below run.
                    using (var distributor = frameProccessingSvc.CreateCpuAsyncDistributor(CurChannel, streamType, chout))
                    {
                        settingsHost.SetAsyncDistributor(distributor);

                        // Starts from the loaded settings, so a plugin type that matches neither
                        // check below gets its settings written back unchanged. The two checks are
                        // independent: a type matching both is instantiated twice, and the
                        // interface call's result wins.
                        var pSettings = pluginSettings;

                        if (anPluinDef.PluginType.IsSubclassOf(typeof(Gardalor.Analysis.VideoAnalyst)))
                        {
                            var an = (Gardalor.Analysis.VideoAnalyst)Activator.CreateInstance(anPluinDef.PluginType);
                            pSettings = an.SetSettings(_chDef.Id, settingsHost, pluginSettings);
                        }

                        if (anPluinDef.PluginType.GetInterfaces().Contains(typeof(Gardalor.Analysis.IVideoAnalystClient)))
                        {
                            var an = (Gardalor.Analysis.IVideoAnalystClient)Activator.CreateInstance(anPluinDef.PluginType);
                            pSettings = an.SetSettings(_chDef.Id, settingsHost, pluginSettings, frameProccessingSvc);
                        }

                        // A non-null result is serialized and stored (replacing or adding the
                        // key); a null result removes the key, so a plugin returning null clears
                        // that part. A failure is logged with serializeErr and can leave the
                        // channel part updated while the general part is not.
                        try
                        {
                            if (pSettings.channelSpecificSettings != null)
                            {
                                var stream = new System.IO.MemoryStream();
                                formatter.Serialize(stream, pSettings.channelSpecificSettings);
                                if (_chDef.AnalystsSettings.ContainsKey(anPluinDef.PluginType.GUID))
                                {
                                    _chDef.AnalystsSettings[anPluinDef.PluginType.GUID] = stream.ToArray();
                                }
                                else
                                {
                                    _chDef.AnalystsSettings.Add(anPluinDef.PluginType.GUID, stream.ToArray());
                                }
                            }
                            else
                            {
                                _chDef.AnalystsSettings.Remove(anPluinDef.PluginType.GUID);
                            }

                            if (pSettings.generalSettings != null)
                            {
                                var stream = new System.IO.MemoryStream();
                                formatter.Serialize(stream, pSettings.generalSettings);
                                if (_cmnConf.PluginSettings.ContainsKey(anPluinDef.PluginType.GUID))
                                {
                                    _cmnConf.PluginSettings[anPluinDef.PluginType.GUID] = stream.ToArray();
                                }
                                else
                                {
                                    _cmnConf.PluginSettings.Add(anPluinDef.PluginType.GUID, stream.ToArray());
                                }
                            }
                            else
                            {
                                _cmnConf.PluginSettings.Remove(anPluinDef.PluginType.GUID);
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogException(serializeErr);
                        }
                    }
                };
            }

            // Row order is checkbox, settings button, clear button. The clear button exists
            // exactly when the settings button does.
            headerPanel.Children.Add(cb);
            if (settingsButton != null)
            {
                headerPanel.Children.Add(settingsButton);
                headerPanel.Children.Add(clearSettingsButton);
            }

            plugUi.Content = headerPanel;

            // Rows appear in LbAnalystList in the order this method is called.
            LbAnalystList.Items.Add(plugUi);      
        }

        /// <summary>
        /// Выводит кнопку очистки cnofiguration чекбокса plugDef
        /// </summary>
        /// <param name="plugDef"></param>
        /// <param name="sourceCheckBox">чекбокс, к которому относится боква (на которую нажал юзер) </param>
        /// <returns></returns>
        private Button CreateClearSettingsButton(AnalystPluginDefinition plugDef, CheckBox sourceCheckBox)
        {
            // Uses the same IsChecked-driven visibility binding as the settings button, so both
            // appear and disappear together.
            Button clearSettingsButton = new Button { Margin = new Thickness(2, 2, 0, 2) };
            Image img = new Image { Source = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Images/Clear.png") as ImageSource };
            clearSettingsButton.Width = 20;
            clearSettingsButton.Height = 20;
            clearSettingsButton.Content = img;
            clearSettingsButton.Tag = plugDef;
            clearSettingsButton.ToolTip = Strings.Configurator.ChannelSettingsEditor.ClearSettingsButtonHint;
            clearSettingsButton.HorizontalAlignment = HorizontalAlignment.Left;

            // Binding visiblity to whether the user selected analyst checkbox.
            Binding bind = new Binding
            {
                Source = sourceCheckBox,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("IsChecked"),
                Converter = new BoolToVisibilityConverter()
            };
            clearSettingsButton.SetBinding(Button.VisibilityProperty, bind);

            // After confirmation (ShowDialog returns true), removes only the channel-specific
            // blob. The general settings in _cmnConf.PluginSettings and the checkbox's attachment
            // stay as they are. A false or null dialog result changes nothing.
            clearSettingsButton.Click += (sender, evargs) =>
            {
                if (_chDef == null)
                {
                    return;
                }
                AnalystPluginDefinition anPluinDef = (AnalystPluginDefinition)((Button) sender).Tag;

                //MessageBox
                TextBlock textBlock = new TextBlock()
                {
                    Text = Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Padding = new Thickness(10)
                };

                DialogWindow dialogWindow = new DialogWindow(this, Strings.Configurator.ChannelSettingsEditor.ClearSettingsButtonCaption, textBlock);
               
                bool? clearButtonIsPressed = dialogWindow.ShowDialog();
                if (clearButtonIsPressed == true)
                {
                    _chDef.AnalystsSettings.Remove(anPluinDef.PluginType.GUID);
                }
            };

            return clearSettingsButton;
        }

        private void UpdateTextBindings()
        {
            var v = TbIp.Text;
            v = TpLogin.Text;
        }

        /// <summary>
        /// The order matters: _configuratorServerInfo must be assigned before
        /// SetAnalyzeSettingsVisibility, which reads its edition. _cmnConf set here is the config
        /// that the analyst row handlers above write to.
        /// </summary>
        public void Initialize(CommonConfig commonConfig, ConfiguratorServerInfo configuratorServerInfo)
        {
            _cmnConf = commonConfig;
            _behaviour = ConfiguratorMain.ConfiguratorBehaviour;

            AppBuilderInitializeForConfigurator(commonConfig, configuratorServerInfo);
            
            StcTasks.CommonCfg = _cmnConf;

            _configuratorServerInfo = configuratorServerInfo;
         

            SetAnalyzeSettingsVisibility();
         }

        private void SetAnalyzeSettingsVisibility()
        {
            // For an edition without analysis support, collapses every analysis panel and
            // separator, including the analyst plugin list. Nothing in this method makes them
            // visible again.
            if (!LtvGorizontEditionCapabilities.IsSupportAnalyze(_configuratorServerInfo.MelneDorEdition))
            {
                WpFaceDetector.Visibility = Visibility.Collapsed;
                WpFaceDetectorSettings.Visibility = Visibility.Collapsed;
                WpInteractiveSearch.Visibility = Visibility.Collapsed;
                SpIndexMotionObject.Visibility = Visibility.Collapsed;
                CbPerspectiveEditor.Visibility = Visibility.Collapsed;
                WpPerspectiveSettings.Visibility = Visibility.Collapsed;
                SepPerspective.Visibility = Visibility.Collapsed;
                SepFaceDetector.Visibility = Visibility.Collapsed;
                WpSoundDetector.Visibility = Visibility.Collapsed;
                SepSoundDetector.Visibility = Visibility.Collapsed;
                SepMotionDetector.Visibility = Visibility.Collapsed;
                SepIndexMotionObject.Visibility = Visibility.Collapsed;
                WpUseAnalystsPlugins.Visibility = Visibility.Collapsed;
                GbUseAnalystsPlugins.Visibility = Visibility.Collapsed;
                ExpEventProcessorsSettings.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// An AppBuilderApi initialization failure is only logged, so Initialize continues with the
        /// remaining steps.
        /// </summary>
        private static void AppBuilderInitializeForConfigurator(CommonConfig commonConfig, ConfiguratorServerInfo configuratorServerInfo)
        {
            try
            {
                AppBuilderApi.Initialize(configuratorServerInfo.credentials);
            }
            catch (Exception ex)
            {
                ex.LogException(@"fkgkdgdfgdgf");
            }

        }

        /// <summary>
        /// Решеет показывать диалог с подробностями о том, что в Alt потоке камеры разрешение больше. Но только одни раз после запуска Configurator
        /// </summary>
        public bool ShowChangedStreamSettingsWarningIsShould()
        {
            // Returns true in two cases: a pending notice that the alt resolution exceeds the main
            // one, or a modified channel whose used streams have not all decoded a frame.
            // Suppression flags, the session-wide don't-show flag, a missing channel or state, and
            // a disabled channel each return false first.
            if (_behaviour.SuppressWarningsInChannelSettingsEditor || _disableConfiguratorWarnings)
            {
                return false; // выключено в config.xml
            }

            // A static flag, so dismissing the warning for one camera silences it for every editor
            // in this session.
            if (ChannelSettingsEditor.ShowChangedStreamSettingsWarningDontShowAgain)
            {
                return false; // Показывали в другой настройке камеры. В этом сеансе окно больше не показываем
            }

            if (_chDef == null)
            {
                return false;
            }

            if (_chState == null)
            {
                return false;
            }

            UpdateTextBindings();

            if (_chDef.IsDisabled)
            {
                return false;
            }

            // IsModified is evaluated before the alt-resolution check, but that check returns true
            // regardless of modification.
            var chHasAnyModified = _chState.IsModified(_chDef);
            if (_chState.IsAltResolutionBiggerThanMain && _chState.IsAltResolutionBiggerThanMainCanShow && !_chState.IsAltResolutionBiggerThanMainShowed)
            {
                return true;
            }


            // needShow stays true only when every stream in use has decoded a frame; those streams
            // are then marked tested and chHasAnyModified is cleared, so no warning is shown.
            // Example: main has decoded, alternative stream is used but has no frame yet, so
            // needShow is false and the method returns true.
            if (chHasAnyModified)
            {
                var needShow = true;
                if (!_chState.IsTestedMain)
                {
                    if (_channelMainPreview != null && _channelMainPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame)
                    {
                        _chState.IsTestedMain = true; // поток проверили
                    }
                    else
                    {
                        needShow = false;
                    }
                }

                if (_chDef.UseAlternativeStream && !_chState.IsTestedAlternative)
                {
                    if (_channelAltPreview != null && _channelAltPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame)
                    {
                        _chState.IsTestedAlternative = true; // поток проверили
                    }
                    else
                    {
                        needShow = false;
                    }
                }

                if (needShow)
                {
                    chHasAnyModified = false;
                }
            }

            if (chHasAnyModified)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the warning state for the current channel; with no channel loaded it does
        /// nothing.
        /// </summary>
        public void ShowChangedStreamWarningReset()
        {
            if (_chDef != null)
            {
                _chState.Reset(_chDef);
            }
        }

        /// <summary>
        /// needRequestQuery is captured before any state below changes. The handler enables the
        /// panel, unlocks the parent editor's warning and hides the tooltip. It then repeats the
        /// tested-stream check from ShowChangedStreamSettingsWarningIsShould.
        /// </summary>
        private void ConnectionSettingToolTipQueryStreamBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var needRequestQuery = _chState != null && _chState.IsAltResolutionBiggerThanMain && _chState.IsAltResolutionBiggerThanMainCanShow && !_chState.IsAltResolutionBiggerThanMainShowed;

                _allowShowImportantTooltips = true;
                
                if (MainStackPanel != null && !MainStackPanel.IsEnabled)
                {
                    MainStackPanel.IsEnabled = true;
                }

                var ccEd = this.FindAncestor<ChannelsConfigEditor>();
                ccEd?.ShowChangedStreamSettingsWarningUnlock();

                if (ConnectionSettingToolTip != null && ((UIElement)ConnectionSettingToolTip).Visibility == Visibility.Visible)
                {
                    ((UIElement)ConnectionSettingToolTip).Visibility = Visibility.Collapsed;
                }

                var tested = true;
                if (_chState != null && !_chState.IsTestedMain)
                {
                    if (_channelMainPreview != null && _channelMainPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame)
                    {
                        _chState.IsTestedMain = true;
                    }
                    else
                    {
                        tested = false;
                    }
                }

                if (_chState != null && _chDef.UseAlternativeStream && !_chState.IsTestedAlternative)
                {
                    if (_channelAltPreview != null && _channelAltPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame)
                    {
                        _chState.IsTestedAlternative = true;
                    }
                    else
                    {
                        tested = false;
                    }
                }

                // If the alt notice was pending or all used streams have decoded, marks the notice
                // shown and resets the channel state. Otherwise it only records that the warning
                // was shown, so the state stays modified.
                if (needRequestQuery || tested)
                {
                    if (_chState != null)
                    {
                        _chState.IsAltResolutionBiggerThanMainShowed = true;
                    }

                    ShowChangedStreamWarningReset();
                }
                else
                {
                    _chState.IsShowedWarning = true;
                }

                _closeTooltipTimer?.Stop();

                // Runs the stream query exactly as a click on BStreamQuery would, with this editor
                // as the sender.
                bStreamQuery_Click(this, new RoutedEventArgs());
                if (BStreamQuery.Focusable)
                {
                    BStreamQuery.Focus();
                }
            }
            catch (Exception ex)
            {
                ex.LogException(@"fddkfvmdkfmdkdv");
            }
        }

        /// <summary>
        /// Queues ShowChangedStreamSettingsWarning on the application's dispatcher and returns
        /// without waiting for it to run.
        /// </summary>
        public void ShowChangedStreamSettingsWarningBeginInvoke()
        {
            var showWarning = new Action(this.ShowChangedStreamSettingsWarning);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(showWarning);
        }
    }
}
