/*
 * Code-behind for the brand and model picker. It places a help popup next to the open camera
 * drop-downs, opens a help window after the user has moved onto that popup, and runs the
 * additional camera settings dialog. The view model arrives through DataContextChanged and is
 * cached in _brandAndModelSelectorVm, and the help window and the settings dialog are skipped
 * while that field is null. Help is shown in two steps: the popup's MouseEnter sets a flag, and
 * the next drop-down close consumes it. Camera settings are applied on a thread pool thread, and
 * the view model's ChangeCameraSettingsIsEnabled stays false until that work finishes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Localization;
using GUISDK.Helpers;
using Gardalor;
using Gardalor.GUI;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
    public partial class BrandAndModelSelector : UserControl
    {
        /// <summary>
        /// Set only by the help popup's MouseEnter and cleared by ShowHelpTextIfNeeded when it is
        /// consumed. While it is false, closing a drop-down only hides the popup. Once set, it
        /// stays set until the next drop-down close, even if the mouse has left the popup.
        /// </summary>
        private bool _shouldOpenUnsopportedCameraHelpWindow;
        private BrandAndModelSelectorVm _brandAndModelSelectorVm;

        public BrandAndModelSelector()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The "as" cast gives null for any DataContext that is not a BrandAndModelSelectorVm. The
        /// help window and the settings dialog check for that null.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            _brandAndModelSelectorVm = args.NewValue as BrandAndModelSelectorVm;
        }

        private void CamerasComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            // Waits 100 ms off the UI thread and then runs the layout work through
            // Invoking.InvokeIfRequired. By then the opened drop-down has had time to lay out, so
            // the ActualWidth and ActualHeight values read below are available.
            Task.Run(async () =>
            {
                await Task.Delay(100);
                Invoking.InvokeIfRequired(() =>
                {
                    var comboBox = (ComboBox) sender;
                    // Looks up a Popup under the combo box, which is the drop-down's list popup.
                    // If none is found, the help popup is not opened.
                    var popup = (Popup) GUIcommon.FindChild(comboBox, null, typeof(Popup));
                    if (popup == null) return;

                    // Resets any offset left over from an earlier opening. Without this reset, the
                    // upward shift applied below would add up on every opening.
                    popup.VerticalOffset = 0;
                    var list = (FrameworkElement) popup.Child;

                    // Makes the help popup 2 px wider than the list so it lines up under or over
                    // the list's border.
                    PopupUnsupportedCameraHelp.Width = list.ActualWidth + 2;
                    PopupUnsupportedCameraHelp.Placement = PlacementMode.Relative;
                    PopupUnsupportedCameraHelp.PlacementTarget = comboBox;
                    PopupUnsupportedCameraHelp.IsOpen = true;
                    PopupUnsupportedCameraHelp.PopupAnimation = PopupAnimation.Slide;

                    var popupChildHeight = ((FrameworkElement) PopupUnsupportedCameraHelp.Child).ActualHeight;
                    // The list opened upward. The help popup is placed just above the combo box,
                    // and the list is moved up by the help popup's height minus 3 px so the two
                    // stack with a small overlap.
                    if (popup.Placement == PlacementMode.Top)
                    {
                        PopupUnsupportedCameraHelp.VerticalOffset = -popupChildHeight;
                        popup.VerticalOffset -= popupChildHeight - 3;
                        return;
                    }

                    // The list opened downward, so the help popup goes just below it. For example,
                    // a 200 px list and a 24 px combo box give an offset of 200 + 24 - 2 = 222 px
                    // from the combo box's top.
                    PopupUnsupportedCameraHelp.VerticalOffset = list.ActualHeight + comboBox.ActualHeight - 2;
                });
            });
        }

        /// <summary>
        /// Only arms the flag. The help window itself opens on the next drop-down close.
        /// </summary>
        private void PopupUnsupportedCameraHelp_OnMouseEnter(object sender, MouseEventArgs e)
        {
            _shouldOpenUnsopportedCameraHelpWindow = true;
        }

        /// <summary>
        /// The model drop-down gets the model help text and the brand drop-down gets the brand help
        /// text. Both share the same popup and flag.
        /// </summary>
        private void CbDevModelNames_OnDropDownClosed(object sender, EventArgs e)
        {
            var text = GetUnsopportedModelHelpText();
            ShowHelpTextIfNeeded(text);
        }

        private void CbDevBrandName_OnDropDownClosed(object sender, EventArgs e)
        {
            var text = GetUnsopportedBrandHelpText();
            ShowHelpTextIfNeeded(text);
        }

        /// <summary>
        /// Always closes the help popup first. The window opens only if the flag was armed, and the
        /// flag is cleared before that so the next close does not open it again. Task.Run makes the
        /// window open after this close handler has returned. Any exception that reaches the catch
        /// is logged rather than rethrown.
        /// </summary>
        private void ShowHelpTextIfNeeded(Paragraph text)
        {
            PopupUnsupportedCameraHelp.IsOpen = false;

            if (!_shouldOpenUnsopportedCameraHelpWindow) return;

            _shouldOpenUnsopportedCameraHelpWindow = false;

            Task.Run(() =>
                     {
                         try
                         {
                             Invoking.InvokeIfRequired(() => { ShowUnsopportedCameraHelp(text); });
                         }
                         catch (Exception e)
                         {
                             Log.Error(e, "Error occurred while showing unsupported cameras help window.");
                         }
                     });
        }

        /// <summary>
        /// Builds a bold header followed by four text lines, each separated by a blank line made
        /// from two NewLine strings.
        /// </summary>
        private Paragraph GetUnsopportedBrandHelpText()
        {
            return new Paragraph
                   {
                       Inlines =
                       {
                           new Run(Strings.Configurator.ChannelSettingsEditor.CameraHelp.BrandHeader) {FontWeight = FontWeights.Bold},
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
        }

        /// <summary>
        /// Same layout as the brand text but with two lines after the header.
        /// </summary>
        private Paragraph GetUnsopportedModelHelpText()
        {
            return new Paragraph
                   {
                       Inlines =
                       {
                           new Run(Strings.Configurator.ChannelSettingsEditor.CameraHelp.ModelHeader) {FontWeight = FontWeights.Bold},
                           Environment.NewLine + Environment.NewLine,
                           Strings.Configurator.ChannelSettingsEditor.CameraHelp.ModelLine1,
                           Environment.NewLine + Environment.NewLine,
                           Strings.Configurator.ChannelSettingsEditor.CameraHelp.ModelLine2
                       }
                   };
        }

        /// <summary>
        /// Does nothing when there is no view model or it has no WindowPresenter. Otherwise it
        /// wraps the paragraph in a HelpViewModel and shows it with a Cancel bottom button.
        /// </summary>
        private void ShowUnsopportedCameraHelp(Paragraph paragraph)
        {
            var windowPresenter = _brandAndModelSelectorVm?.WindowPresenter;
            if (windowPresenter == null) return;

            var helpViewModel = new HelpViewModel(paragraph);
            var windowPresenterOptions = new GUISDK.GuiEngine.WindowPresenterOptions(false, GUISDK.GuiEngine.WindowBottomButtons.Cancel, false);
            windowPresenter.ShowOkCancel(helpViewModel, windowPresenterOptions);
        }

        /// <summary>
        /// Opens the modal CameraSettingsEditor for the channel's saved device type and applies the
        /// result to the device in the background. It returns early when there is no view model or
        /// when no device type is stored, meaning DevTypeId is Guid.Empty.
        /// </summary>
        private void OpenAdditionalCameraSettings(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_brandAndModelSelectorVm == null) return;

            var chDef = _brandAndModelSelectorVm.ChannelConnectionSettings;
            var devTypeId = chDef.ChannelGeneralSettings.DevTypeId;
            if (devTypeId == Guid.Empty) return;

            // The indexer lookup assumes the factory knows this device type id.
            var devicesInfo = CameraServiceFactory.GetInstance().DevTypes[devTypeId];
            var streamTypes = new System.Collections.ObjectModel.ObservableCollection<string> { Strings.Common.SDK.StreamTypeMain, Strings.Common.SDK.StreamTypeAlternative };
            // GetResolutionsList reads the view model's DevTypeId, which comes from the selected
            // model row rather than from chDef, so a model must be selected.
            var resolutions = GetResolutionsList();
            var deviceParamsMap = BrandAndModelActions.TryBuildDeviceParametersMap(devTypeId, _brandAndModelSelectorVm.DeviceInfoProvider);
            // The editor hides its stream-format row when the device type's parameters do not
            // depend on the stream format (the DeviceParametersFormatIndependent capability bit).
            var supportPlaneCount = (devicesInfo.Capabilities & Gardalor.IpDevices.Registration.DevType_Capabilities.DeviceParametersFormatIndependent) != 0;

            var editor = new CameraSettingsEditor(resolutions, deviceParamsMap, supportPlaneCount)
                         { StreamTypes = streamTypes, Owner = GUIcommon.FindActiveWindow() };

            var isOk = editor.ShowDialog();
            // Only an explicit true dialog result continues. A null or false result leaves
            // everything unchanged.
            if (!isOk.HasValue || !isOk.Value) return;

            // Raises TestableSettingsChanged, then switches off ChangeCameraSettingsIsEnabled for
            // the duration of the apply.
            _brandAndModelSelectorVm.OnAdditionalSettingsChanged();
            _brandAndModelSelectorVm.ChangeCameraSettingsIsEnabled = false;
            // Applies the settings on a thread pool thread so the UI is not blocked while the
            // device call runs.
            System.Threading.ThreadPool.QueueUserWorkItem(
                                                          state =>
                                                          {
                                                              try
                                                              {
                                                                  var isSettingsChanged = CameraServiceFactory.GetInstance().DevTypes[devTypeId].SetDeviceParameters(chDef.ExtractConnectionParameters(),
                                                                                                                                                          editor.Result);
                                                                  // A false result from SetDeviceParameters is sent
                                                                  // down the same catch path as a thrown exception, so
                                                                  // both show the failure message box.
                                                                  if (!isSettingsChanged) throw new Exception();

                                                                  MessageBox.Show(Strings.Configurator.ChannelSettingsEditor.CameraSettingsIsChanged,
                                                                                  Strings.Configurator.ChannelSettingsEditor.SettingsIsAppliedTitle,
                                                                                  MessageBoxButton.OK,
                                                                                  MessageBoxImage.Asterisk);
                                                              }
                                                              catch (Exception ex)
                                                              {
                                                                  Log.Error(ex, string.Empty);
                                                                  MessageBox.Show(Strings.Configurator.ChannelSettingsEditor.CameraSettingsChangeFailed,
                                                                                  Strings.Configurator.ChannelSettingsEditor.Error,
                                                                                  MessageBoxButton.OK,
                                                                                  MessageBoxImage.Error);
                                                              }
                                                              finally
                                                              {
                                                                  // Runs whether the apply succeeded or failed. It
                                                                  // marshals back to the application dispatcher at
                                                                  // SDKCommon.DefaultPluginDispatcherPriority to turn
                                                                  // ChangeCameraSettingsIsEnabled back on, and any
                                                                  // exception from that assignment is swallowed.
                                                                  Application.Current.Dispatcher.Invoke(() =>
                                                                                                        {
                                                                                                            try
                                                                                                            {
                                                                                                                _brandAndModelSelectorVm.ChangeCameraSettingsIsEnabled = true;
                                                                                                            }
                                                                                                            catch (Exception)
                                                                                                            {
                                                                                                                // ignored
                                                                                                            }
                                                                                                        }, SDKCommon.DefaultPluginDispatcherPriority);
                                                              }
                                                          },
                                                          null);
        }

        /// <summary>
        /// Returns a new list. For a model with a resolution list in AllResolutionsForModels, that
        /// list is copied, so changes to the result leave the factory's entry untouched. Otherwise
        /// one Resolution is built from the name of each VideoResolutions enum value. It relies on
        /// _brandAndModelSelectorVm being set and on DevTypeId having a valid selected model.
        /// </summary>
        private System.Collections.Generic.List<Gardalor.IpDevices.Util.Resolution> GetResolutionsList()
        {
            System.Collections.Generic.List<Gardalor.IpDevices.Util.Resolution> list;

            if (CameraServiceFactory.GetInstance().AllResolutionsForModels.TryGetValue(_brandAndModelSelectorVm.DevTypeId, out var resolutions))
            {
                list = new System.Collections.Generic.List<Gardalor.IpDevices.Util.Resolution>(resolutions);
            }
            else
            {
                list = new System.Collections.Generic.List<Gardalor.IpDevices.Util.Resolution>();
                foreach (var item in typeof(Gardalor.Config.VideoResolutions).GetEnumValues())
                {
                    var resolution = Gardalor.IpDevices.Util.Resolution.FromString(item.ToString());
                    list.Add(resolution);
                }
            }

            return list;
        }
    }
}
