/*
 * Handles a share of the channel settings editor's UI events, reading and writing the channel
 * definition held in _chDef, which most handlers check for null before touching. Address and
 * channel-number edits reset the preview statistics and clear the preview, while the port-check
 * and ping factories build checkers and senders from the host part of _chDef.AddressPoint.
 * GetPortsDescriptions merges the device type's declared external ports with extra RTSP or HTTP
 * entries. The unsupported-camera help works in two steps: a popup shown while a drop-down is open
 * sets _shouldOpenUnsopportedCameraHelpWindow on mouse enter, and closing the drop-down turns that
 * flag into a modal help dialog. Turning archive thinning on or off redistributes depth values
 * between the overall and per-layer depth editors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Serialization;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.IpDevices;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using CheckBox = System.Windows.Controls.CheckBox;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using GUIcommon = Gardalor.GUI.GUIcommon;
using MessageBox = System.Windows.MessageBox;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using CommonTools;
using Configurator.Diagnostic.StatisticCollector;
using Localization;
using Strings = Localization.Strings;

namespace Configurator
{
    /// <summary>
    /// Редактор настроек видеоканала.
    /// </summary>
    internal partial class ChannelSettingsEditor : UserControl, IComponentConnector, CommonApplicationDeveloperTools_AppScope_, IDisposable, INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        private void cbPanoramicCamera_Unchecked( object sender, RoutedEventArgs e )
        {
            // Without a channel definition there is nothing to reset, so the controls are left as
            // they are.
            if (_chDef != null)
            {
                _chDef.PanoramicMode = null;
                // The binding is removed first so that the literal "1" written next stays as a
                // local value and is not pushed back through the binding.
                BindingOperations.ClearBinding( TbAreaNum, TextBox.TextProperty );
                TbAreaNum.Text = 1.ToString( CultureInfo.InvariantCulture );
                // Editors that support switching the panorama mode only clear the mode choice;
                // otherwise the area-number panel is disabled, because no panoramic mode remains
                // to edit.
                if (_panoramicModeChangeSupports)
                {
                    CbPanoramaMode.SelectedIndex = -1;
                }
                else
                {
                    SpAreaNum.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Регулировка параметров омывателя
        /// </summary>
        private void bAdjustWasher_Click( object sender, RoutedEventArgs e )
        {
            // The template is filled from _chDef.WasherParameters; unlike most handlers here, this
            // one has no null check on _chDef.
            var template = new AdjustWasherParameters();
            template.Initialize( _chDef.WasherParameters );
            var selectActionTemplate = new SelectActionTemplate
            {
                Title = Localization.Strings.Configurator.ChannelSettingsEditor.Washer,
                SubTitle = Localization.Strings.Configurator.ChannelSettingsEditor.WasherParametersAdjust,
                TemplateContent = template
            };
            // The window has a fixed width of 640, takes its height from the content and cannot be
            // resized; it borrows the main window title only when a main window exists.
            var window = new Window();
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                window.Title = Application.Current.MainWindow.Title;
            }
            window.Width = 640;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.SizeToContent = SizeToContent.Height;
            window.ResizeMode = ResizeMode.NoResize;
            window.Content = selectActionTemplate;
            window.Owner = GUIcommon.FindActiveWindow();
            // ShowDialog blocks this handler until the washer window is closed.
            window.ShowDialog();
        }

        #region SoundDetection

        /// <summary>
        /// Событие включения детекции звука.
        /// </summary>
        private void CbSoundDetector_Checked( object sender, RoutedEventArgs e )
        {
            if (_chDef != null)
            {
                // The editor always receives the current settings, but the detector itself starts
                // only when sound is switched on for the channel.
                SoundDetectorEditor.Settings = _chDef.SoundDetectorSettings;

                if (_chDef.IsSoundOn)
                {
                    StartSoundDetector( _chDef );
                }
            }
        }

        #endregion

        private void CbTimeZones_OnSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // SelectedIndex is -1 when nothing is selected, so that case is skipped; otherwise the
            // index is used directly in _allTimeZones, which therefore has to keep the combo box's
            // item order.
            if (_chDef != null && CbTimeZones.SelectedIndex >= 0)
            {
                _chDef.DeviceTimeZone = _allTimeZones[CbTimeZones.SelectedIndex];
            }
        }

        private void ChbIsSoundOn_OnUnchecked( object sender, RoutedEventArgs e )
        {
        }

        #region Синхронизация архива

        /// <summary>
        /// На видеоканале установлен флаг синхронизации архива
        /// </summary>
        private void CbDeviceArchiveSynchronizationChecked( object sender, RoutedEventArgs e )
        {
            // The registrator-only option is locked only when the channel actually uses the device
            // archive.
            if (_chDef != null && _chDef.IsUseDeviceArchive)
            {
                CbIsOnlyRegistratorChannel.IsEnabled = false;
            }
        }

        /// <summary>
        /// На видеоканале снят флаг синхронизации архива
        /// </summary>
        private void CbDeviceArchiveSynchronizationUnchecked( object sender, RoutedEventArgs e )
        {
            if (_chDef != null && _chDef.IsUseDeviceArchive)
            {
                CbIsOnlyRegistratorChannel.IsEnabled = true;
                // The confirmation is asked only for device types whose capabilities include
                // SupportsCameras, and only when a CheckBox raised the event.
                if (CameraServiceFactory.GetInstance().DevTypes[_chDef.DevTypeId].Capabilities.HasFlag( DevType_Capabilities.SupportsCameras )
                    && sender is CheckBox)
                {
                    // ConfirmDlg returning true keeps the box unchecked; returning false sets
                    // IsChecked back to true, so declining the warning restores synchronization.
                    CbDeviceArchiveSynchronization.IsChecked = !GUIcommon.ConfirmDlg( this,
                        Strings.Configurator.ChannelSettingsEditor.SDArchiveConcurrentAccessWarning );
                    return;
                }
            }
        }

        #endregion Синхронизация архива

        #region Preview

        private void TbIp_OnTextChanged( object sender, TextChangedEventArgs e )
        {
            if (_chDef == null)
            {
                return;
            }

            TextBox ipTextBox = sender as TextBox;
            if (ipTextBox == null)
            {
                return;
            }

            bool isIpv6 = CamDiscovery.DiscoveryProcessing.IPAddressHelper.IsIpv6Address(
                Regex.Replace( ipTextBox.Text.Trim(), @"^(\w+://)", string.Empty ) );

            CheckBoxIsIpv6Enabled.IsChecked = isIpv6;

            // A new address makes earlier decode statistics and the current preview stale, so both
            // are reset.
            ResetStatisticHolder();
            ClearPreview( true );
        }

        /// <summary>
        /// Реакция на потерю фокуса в редакторе параметров ArchiveThinning.
        /// </summary>
        private void OnArchiveThinningSettingsFocusLost( object sender, RoutedEventArgs e )
        {
            // Depths are normalized before frame rates, and both helpers get the sender so they
            // can tell which editor lost focus.
            NormalizingArchiveThinningSettingsHelper.NormalizeArchiveThinningDeepnessSettings(
                sender,
                MinDeepnessEditor,
                MaxDeepnessEditor,
                ArchiveThinningLayerSettingsEditor1,
                ArchiveThinningLayerSettingsEditor2 );

            NormalizingArchiveThinningSettingsHelper.NormalizeArchiveThinningFpsSettings(
                sender,
                ArchiveThinningLayerSettingsEditor1,
                ArchiveThinningLayerSettingsEditor2 );
        }

        private void CbUsePingClick( object sender, RoutedEventArgs e )
        {
            ClearPreview( true );

            // IsChecked is null only for an indeterminate check box; in that case UsePing keeps
            // its previous value.
            if (UsePing.IsChecked.HasValue)
            {
                Diagnoster.StatisticViewModel.UsePing = UsePing.IsChecked.Value;
            }
        }

        IPingSender IPingSenderFactory.GetPingSender()
        {
            // The host is taken from AddressPoint, and the whole AddressPoint is passed as the
            // third argument.
            return new PingSender(
                UrlHelper.GetAddrPointPart(
                    _chDef.AddressPoint, AddrPointPart.Host, _chDef.AddressPoint ) );
        }

        #endregion

        #region Проверка портов

        /// <summary>
        /// Создать объект-проверяющий доступность порта.
        /// </summary>
        /// <returns>Новый объект, осуществляющий проверку доступности порта.</returns>
        public INetworkPortAvailabilityChecker Create()
        {
            // This reads _chDef without a null check, so a channel definition has to be set before
            // the factory is used; the IPv6 flag is passed through so the checker can handle IPv6
            // hosts.
            var checker = new NetworkPortAvailableChecker(
                UrlHelper.GetAddrPointPart( _chDef.AddressPoint, AddrPointPart.Host, _chDef.AddressPoint ),
                _chDef.IsIpv6Enabled );
            return checker;
        }

        /// <summary>
        /// Construct list of all network ports besides media port
        /// </summary>
        /// <returns>IEnumerable of ports descriptions</returns>
        private IEnumerable<NetworkPortDescription> ConstructPortsDesciptions(
            bool addHttpPortDescription = false )
        {
            // An empty list, not null, is returned when there is no channel, so callers can always
            // enumerate the result.
            List<NetworkPortDescription> netPortsInfo = new List<NetworkPortDescription>();

            if (_chDef == null)
            {
                return netPortsInfo;
            }

            // Values configured for the channel are keyed by PortKey and are matched against the
            // device type's declared descriptors below.
            Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts = _chDef.ExternalNetworkPorts;

            try
            {
                // A device type id missing from DevTypes throws KeyNotFoundException, which the
                // catch below turns into an early return of the list built so far, skipping the
                // RTSP and HTTP entries.
                var externalNetworkPortDescriptors = CameraServiceFactory.GetInstance().DevTypes[_chDef.DevTypeId].ExternalNetworkPortDescriptors;

                if (externalNetworkPortDescriptors != null)
                {
                    foreach (ExternalNetworkPortDescriptor ep in externalNetworkPortDescriptors)
                    {
                        // A declared port with a configured value gets a description carrying that
                        // value; a port with no entry gets a descriptor-only description.
                        if (externalNetworkPorts.ContainsKey( ep.PortKey ))
                        {
                            netPortsInfo.Add(
                                new NetworkPortDescription( ep, externalNetworkPorts[ep.PortKey] ) );
                        }
                        else
                        {
                            netPortsInfo.Add( new NetworkPortDescription( ep ) );
                        }
                    }
                }
            }
            catch (KeyNotFoundException)
            {
                return netPortsInfo;
            }

            // Блок добавления портов, которые невозможно прописать в чужом классе VEXLA.
            if (_chDef.DevTypeId == DevTypeInfo.K_VEXLA_RTSP_CAM)
            {
                // если выбрана камера Vexla, то добавляем порт рствп, так как он не будет виден при проверке с камеры.
                int rtspPortNum = int.Parse(
                    UrlHelper.GetAddrPointPart( _chDef.AddressPoint, AddrPointPart.Port, 554.ToString() ) );
                // The port number comes from AddressPoint, with "554" passed as the default. The
                // info flag is true only when the number differs from 554: an address on port 8554
                // gives (8554, true), and one on 554 gives (554, false). int.Parse throws
                // FormatException if the port part is not numeric.
                var rtspPort = new ExternalNetworkPortDescriptor(
                    554,
                    554,
                    "RtspPortName",
                    "RtspPortComment",
                    NetworkPortType.MediaStream,
                    ProtocolType.Tcp );
                var rtspPortInfo = new ExternalNetworkPortInfo( rtspPortNum, rtspPortNum != 554 );
                var rtspNetPortInfo = new NetworkPortDescription( rtspPort, rtspPortInfo );
                netPortsInfo.Add( rtspNetPortInfo );
            }

            // The HTTP entry is added only on request and never for the RTSP device type handled
            // above, so at most one of the two extra entries appears.
            if (addHttpPortDescription && _chDef.DevTypeId != DevTypeInfo.K_VEXLA_RTSP_CAM)
            {
                int httpPortNum = int.Parse(
                    UrlHelper.GetAddrPointPart(
                        _chDef.AddressPoint, AddrPointPart.Port,
                        80.ToString() ) );

                var httpPort = new ExternalNetworkPortDescriptor(
                    80,
                    80,
                    "HttpPortName",
                    "HttpPortComment",
                    NetworkPortType.MediaStream,
                    ProtocolType.Tcp );

                // The same rule applies as for RTSP: port 8080 in the address gives (8080, true),
                // and port 80 gives (80, false).
                var httpPortInfo = new ExternalNetworkPortInfo( httpPortNum, httpPortNum != 80 );
                var httpNetPortInfo = new NetworkPortDescription( httpPort, httpPortInfo );
                netPortsInfo.Add( httpNetPortInfo );
            }

            return netPortsInfo;
        }

        /// <summary>
        /// Events for INetworkPortsDescriptionsProvider
        /// </summary>
        protected virtual void RaiseNetworkPortsDescriptionsChanged()
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PortsDescriptionsChanged;
            handler?.Invoke( this, EventArgs.Empty );
        }

        /// <summary>
        /// Get all ports descriptions
        /// </summary>
        /// <returns>IEnumerable of port descriptions</returns>
        public IEnumerable<NetworkPortDescription> GetPortsDescriptions()
        {
            // Consumers of INetworkPortsDescriptionsProvider always get the list with the HTTP
            // entry requested.
            return ConstructPortsDesciptions( true );
        }

        #endregion

        private void ChannelNumTxt_OnTextChanged( object sender, TextChangedEventArgs e )
        {
            // A change of channel number invalidates the preview just as an address change does.
            ResetStatisticHolder();
            ClearPreview( true );
        }

        private void ResetStatisticHolder()
        {
            // Each preview may be absent, so both are null-checked on their own; clearing
            // IsDecodedAnyFrame makes the statistics wait for a fresh decoded frame.
            if (_channelMainPreview?.VideoFrameViewer?.ViewerStatisticHolder != null)
            {
                _channelMainPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame = false;
            }

            if (_channelAltPreview?.VideoFrameViewer?.ViewerStatisticHolder != null)
            {
                _channelAltPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame = false;
            }
        }

        private void CamerasComboBox_OnDropDownOpened( object sender, EventArgs e )
        {
            // The work moves off the event and is posted back to the dispatcher in two steps; the
            // first is awaited, so the popup is always closed before the second step decides
            // whether to reopen it.
            Task.Run( async () =>
            {
                await this.Dispatcher.BeginInvoke( new Action( () =>
                {
                    PopupUnsupportedCameraHelp.IsOpen = false;
                } ) );

                await this.Dispatcher.BeginInvoke( new Action( () =>
                {
                    // The handler is shared by both combo boxes, so the sender identifies which
                    // one opened; items that are not CamInfo are ignored.
                    ComboBox comboBox = ( ComboBox )sender;
                    CamInfo selectedCamera = comboBox.SelectedItem as CamInfo;
                    if (selectedCamera != null)
                    {
                        // Help is offered only for an unverified camera, with brand or model
                        // wording depending on which combo box opened.
                        if (!selectedCamera.IsVerified)
                        {
                            if (comboBox == CbDevBrandName)
                            {
                                string toolTipText = string.Empty;

                                if (!selectedCamera.IsVerified)
                                {
                                    toolTipText += Strings.Configurator.ChannelSettingsEditor.UnsupportedCameraBrand;
                                }

                                CbDevBrandName.ToolTip = toolTipText;

                                if (CbDevBrandName.ToolTip != null)
                                {
                                    // The caret position is saved before the tooltip is cleared
                                    // and restored afterwards, and the help is then shown through
                                    // the popup.
                                    int caretIndex = CbDevBrandName.CaretIndex;
                                    CbDevBrandName.ToolTip = null;
                                    CbDevBrandName.CaretIndex = caretIndex;
                                    PopupUnsupportedCameraHelp.IsOpen = true;
                                }
                            }
                            else if (comboBox == CbDevModelNames)
                            {
                                string toolTipText = string.Empty;

                                if (!selectedCamera.IsVerified)
                                {
                                    toolTipText += Strings.Configurator.ChannelSettingsEditor.UnsupportedCameraModel;
                                }

                                CbDevModelNames.ToolTip = toolTipText;

                                if (CbDevModelNames.ToolTip != null)
                                {
                                    int caretIndex = CbDevModelNames.CaretIndex;
                                    CbDevModelNames.ToolTip = null;
                                    CbDevModelNames.CaretIndex = caretIndex;
                                    PopupUnsupportedCameraHelp.IsOpen = true;
                                }
                            }
                        }
                    }
                } ) );
            } );
        }

        private void CbDevBrandName_OnDropDownClosed( object sender, EventArgs e )
        {
            PopupUnsupportedCameraHelp.IsOpen = false;

            // The flag is set only when the mouse entered the popup while the list was open; it is
            // reset before the dialog opens, so each mouse entry produces at most one dialog.
            if (_shouldOpenUnsopportedCameraHelpWindow)
            {
                _shouldOpenUnsopportedCameraHelpWindow = false;

                var paragraph = GetUnsopportedBrandHelpText();

                ShowUnsopportedCameraHelp( paragraph );
            }
        }

        private void CbDevModelNames_OnDropDownClosed( object sender, EventArgs e )
        {
            PopupUnsupportedCameraHelp.IsOpen = false;

            if (_shouldOpenUnsopportedCameraHelpWindow)
            {
                _shouldOpenUnsopportedCameraHelpWindow = false;

                var paragraph = GetUnsopportedModelHelpText();

                ShowUnsopportedCameraHelp( paragraph );
            }
        }

        private void PopupUnsupportedCameraHelp_OnMouseEnter( object sender, MouseEventArgs e )
        {
            // This flag is shared by both combo boxes, and it is read and reset by whichever
            // drop-down closes next.
            _shouldOpenUnsopportedCameraHelpWindow = true;
        }

        private Paragraph GetUnsopportedBrandHelpText()
        {
            // The bold header and each line are separated by two newlines, giving a blank line
            // between entries in the help dialog.
            var paragraph = new Paragraph
            {
                Inlines =
                {
                    new Run( Strings.Configurator.ChannelSettingsEditor.CameraHelp.BrandHeader )
                    {
                        FontWeight = FontWeights.Bold
                    },
                    Environment.NewLine + Environment.NewLine,
                    Strings.Configurator.ChannelSettingsEditor.CameraHelp.BrandLine1,
                    Environment.NewLine + Environment.NewLine,
                    Strings.Configurator.ChannelSettingsEditor.CameraHelp.BrandLine2,
                    Environment.NewLine + Environment.NewLine,
                    Strings.Configurator.ChannelSettingsEditor.CameraHelp.BrandLine3,
                    Environment.NewLine + Environment.NewLine,
                    Strings.Configurator.ChannelSettingsEditor.CameraHelp.BrandLine4
                }
            };
            return paragraph;
        }

        private Paragraph GetUnsopportedModelHelpText()
        {
            // Same layout as the brand help, but with only two body lines after the header.
            var paragraph = new Paragraph
            {
                Inlines =
                {
                    new Run( Strings.Configurator.ChannelSettingsEditor.CameraHelp.ModelHeader )
                    {
                        FontWeight = FontWeights.Bold
                    },
                    Environment.NewLine + Environment.NewLine,
                    Strings.Configurator.ChannelSettingsEditor.CameraHelp.ModelLine1,
                    Environment.NewLine + Environment.NewLine,
                    Strings.Configurator.ChannelSettingsEditor.CameraHelp.ModelLine2
                }
            };
            return paragraph;
        }

        private void ShowUnsopportedCameraHelp( Paragraph paragraph )
        {
            // The help text is wrapped in a RichTextBox with a fixed width of 650, so the dialog's
            // width follows from the text box.
            RichTextBox richTextBox = new RichTextBox()
            {
                Background = Brushes.Beige,
                Foreground = Brushes.DarkBlue,
                Document = new FlowDocument( paragraph ),
                Margin = new Thickness( 5, 0, 5, 0 ),
                Width = 650
            };

            string hintMessage = Strings.Configurator.ChannelSettingsEditor.UnsupportedCameraHint;

            // The cancel button is hidden, so the dialog offers only acknowledgment; ShowDialog
            // blocks until it is closed.
            var dialog = new DialogWindow( this, hintMessage, richTextBox )
            {
                Icon = Application.Current.MainWindow.Icon,
                IsCancelButtonVisible = false
            };

            dialog.ShowDialog();
        }

        private void CbUseAnalystsPlugins_OnChecked( object sender, RoutedEventArgs e )
        {
            ShowStreamRotationWarningIfNecessary();
        }

        private void ShowStreamRotationWarningIfNecessary()
        {
            if (_chDef == null)
            {
                return;
            }

            // Alternative-stream rotation counts only when that stream is in use. For example, if
            // the main stream has no rotation and only the alternative stream is rotated while
            // UseAlternativeStream is false, no rotation is counted and no warning appears.
            bool rotationUsed = ( _chDef.MainStreamRotationMode != RotationModes.None )
                                || ( _chDef.UseAlternativeStream && ( _chDef.AltStreamRotationMode != RotationModes.None ) );

            // Analysts cover attached analysts and the face detector, while tasks cover the
            // indexator and interactive search; the warning needs rotation plus any one of these.
            bool analystsUsed = _chDef.AttachedAnalysts.Any() || _chDef.IsFaceDetectorEnabled;
            bool tasksUsed = _chDef.IsIndexatorEnabled || _chDef.IsInteractiveSearchEnabled;
            bool analystsOrTasksUsed = analystsUsed || tasksUsed;

            if (!( rotationUsed && analystsOrTasksUsed ))
            {
                return;
            }

            GUIcommon.ShowInfo( this, string.Format(
                Strings.Configurator.GeneralEditor.RotationWarning, _chDef.Name ) );
        }

        public void DetachOldEvents()
        {
            // All three unsubscriptions are guarded only by CbUseAnalystsPlugins being non-null;
            // removing a handler that was never attached has no effect on a .NET event.
            if (CbUseAnalystsPlugins != null)
            {
                CbUseAnalystsPlugins.Checked -= CbUseAnalystsPlugins_OnChecked;

                CheckBoxArchiveThinningEnabled.Checked -= CheckBoxArchiveThinningEnabled_OnChecked;
                CheckBoxArchiveThinningEnabled.Unchecked -= CheckBoxArchiveThinningEnabled_OnChecked;
            }
        }

        private void CheckBoxArchiveThinningEnabled_OnChecked( object sender, RoutedEventArgs e )
        {
            if (_chDef == null)
            {
                return;
            }

            // This handler serves both Checked and Unchecked, so it reads IsChecked to find the
            // new state; a null value counts as unchecked.
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            if (checkBox.IsChecked.GetValueOrDefault())
            {
                ThinningSettingsTurnOn();
            }
            else
            {
                ThinningSettingsTurnOff();
            }
        }

        private void ThinningSettingsTurnOff()
        {
            bool isThinnedArchiveLayer1Use = ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.IsChecked.GetValueOrDefault();
            bool isThinnedArchiveLayer2Use = ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked.GetValueOrDefault();

            // Turning thinning off makes the overall maximum depth equal to the deepest layer in
            // use: layer 2 when it is enabled, otherwise layer 1.
            if (isThinnedArchiveLayer2Use)
            {
                MaxDeepnessEditor.Current = ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Current;
            }
            else
            {
                MaxDeepnessEditor.Current = ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Current;
            }
        }

        private void ThinningSettingsTurnOn()
        {
            var isThinnedArchiveLayer1Use = ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.IsChecked.GetValueOrDefault();
            var isThinnedArchiveLayer2Use = ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked.GetValueOrDefault();
            // Both values are read before either editor is changed, because MaxDeepnessEditor is
            // overwritten on the next line.
            var maxDeepnessValue = MaxDeepnessEditor.Current;
            var minDeepnessValue = MinDeepnessEditor.Current;
            // When thinning is on, the overall maximum collapses to the minimum, and the deeper
            // range moves into the layer editors.
            MaxDeepnessEditor.Current = minDeepnessValue;

            if (isThinnedArchiveLayer2Use)
            {
                // With layer 2 enabled and depths of min 10 and max 30, layer 2 gets Current 30
                // and Min 10, and layer 1 gets Current (10 + 30) / 2 = 20 and Min 10.
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Current = maxDeepnessValue;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Min = minDeepnessValue;

                var layer2CenterDeepnessValue = ( minDeepnessValue + maxDeepnessValue ) / 2;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Current = layer2CenterDeepnessValue;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Min = minDeepnessValue;
            }
            else if (isThinnedArchiveLayer1Use)
            {
                // With only layer 1 enabled, neither layer's current value changes; both layers
                // are instead limited to the old range between the minimum and maximum depths.
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Max = maxDeepnessValue;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Min = minDeepnessValue;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Max = maxDeepnessValue;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Min = minDeepnessValue;
            }
        }
    }
}
