/*
 * Edits one video stream of a channel, either the main or the alternative stream, inside a WPF
 * user control. It covers frame resolution, rotation, the deinterlacing option, camera-side extra
 * parameters and the stream profile. Initialize must run first: it stores the channel and stream
 * kind, builds the resolution list (from the supplied resolutions or, for ONVIF channels, from the
 * encoder configuration that matches the stream format), then selects the saved resolution and
 * rotation. UpdateBindings binds check boxes, text boxes and a slider two-way to a sub-stream
 * parameter object according to flags the device reports. UpdateProfiles queries the camera's
 * capabilities asynchronously and fills the profile list on the UI dispatcher, while the selection
 * handlers write every choice straight back into the channel object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for StreamVideoOptions.xaml
    /// </summary>
    public partial class StreamVideoOptions : UserControl
    {
        /// <summary>
        /// Profile names of both streams, copied from the channel in UpdateProfiles before the
        /// capability request starts, so the callback can restore the saved profile later.
        /// </summary>
        private string _altStreamProfile = string.Empty;
        private string _mainStreamProfile = string.Empty;
        private SecChannel _chDef;
        private string _brand;
        /// <summary>
        /// Filled only for ONVIF channels, in the same order as the labels AddOnvifResolutions
        /// appends to _resolutionsList, so a combo box index also finds the matching width and
        /// height here.
        /// </summary>
        private readonly List<OnvifVideoSourceResolution> _onvifVideoSourceResolutions = new List<OnvifVideoSourceResolution>();
        /// <summary>
        /// Backing collection of the profile combo box; cleared and refilled on the UI thread each
        /// time capabilities arrive.
        /// </summary>
        private readonly ObservableCollection<string> _profilesList = new ObservableCollection<string>();
        /// <summary>
        /// Items source of the resolution combo box; replaced by a freshly built list for non-ONVIF
        /// channels, otherwise extended in place.
        /// </summary>
        private ObservableCollection<string> _resolutionsList = new ObservableCollection<string>();
        /// <summary>
        /// Camera service created in UpdateProfiles and reused by GetCapabilitiesCallback to finish
        /// the asynchronous capability request.
        /// </summary>
        private ICameraServiceProvider _csp;
        private bool _isMainStream;
        /// <summary>
        /// Saved "use camera profile" flags of both streams, copied together with the profile names
        /// and reapplied to the check box when the saved profile is found among the camera's
        /// profiles.
        /// </summary>
        private bool _isUsingCamProfileAltStream;
        private bool _isUsingCamProfileMainStream;
        /// <summary>
        /// Result of the last capability query, null when the query failed; read later inside the
        /// dispatched UI action.
        /// </summary>
        private DeviceCapabilities _deviceCapabilities;
        /// <summary>
        /// Starts false so the first rotation selection on this instance is recorded silently; it
        /// becomes true after any selection so later changes can warn.
        /// </summary>
        private bool _canShowStreamRotationWarning;
        /// <summary>
        /// Stream kind from the last UpdateProfiles call; decides which profile and flag copy the
        /// callback restores.
        /// </summary>
        private StreamTypes _streamType;

        public StreamVideoOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Добавляет разрешения кадров, поддерживаемые камерой, в список разрешений.
        /// </summary>
        /// <param name="config">Набор значений о кодированной трансляции.</param>
        private void AddOnvifResolutions(OnvifVideoConfiguration config)
        {
            // Each map value is the resolution list of one encoder configuration, keyed by that
            // configuration's token; the outer loop walks all of them.
            foreach (var kvp in config.VideoEncoderResolutionsMap.Values)
            {
                // Sizes already recorded from an earlier configuration are dropped, and the rest
                // of this configuration is ordered by pixel area, largest first: 1920x1080
                // (2073600) precedes 1280x720 (921600). OrderByDescending buffers the filtered
                // sequence, so the check runs against the list as it was before this
                // configuration.
                foreach (var res in kvp.Where(res => _onvifVideoSourceResolutions.All(x => x.Wdith != res.Wdith || x.Height != res.Height))
                    .Select(y => new { Res = y, Rating = y.Wdith * y.Height }).OrderByDescending(z => z.Rating))
                {
                    // Both lists grow together so their indexes stay aligned, which
                    // cbResolution_SelectionChanged depends on.
                    _onvifVideoSourceResolutions.Add(res.Res);
                    _resolutionsList.Add(ConvertResolutionToStringSpecial(res.Res.Wdith, res.Res.Height));
                }
            }
        }

        /// <summary>
        /// Преобразует размер кадра в строку.
        /// </summary>
        /// <param name="width">Ширина кадра, пикс.</param>
        /// <param name="height">Высота кадра, пикс.</param>
        /// <returns>Строка с размером кадра и форматом "ширина x высота (пропорция w:пропорция h)".
        /// Пример: 1920 x 1080 (16:9)</returns>
        private string ConvertResolutionToStringSpecial(int width, int height)
        {
            double w, h;
            // The helper receives the aspect quotient as a double, for example 1920 / 1080 ≈
            // 1.778, and returns the two ratio terms shown in brackets.
            MathHelper.ExpressRatioInIntegers((double)width / height, 100, out w, out h);
            // This label is also parsed back by ConvertResolutionToObject and searched by
            // substring in InitResolutions, so a changed format must stay compatible with both.
            return string.Format("{0} x {1}      ({2}:{3})", width, height, w, h);
        }

        /// <summary>
        /// Инициализирует экземпляр данными.
        /// </summary>
        /// <param name="chDef">Ссылка на сохраненные настройки канала, в который записываем данные и из которого восстанавливаем их.</param>
        /// <param name="isMainStream">Признак основного потока.</param>
        /// <param name="resolutions">Список поддерживаемых разрешений.</param>
        /// <param name="brand">Марка устройства. Для "Pinetron" доступен деинтерлейсинг.</param>
        public void Initialize(SecChannel chDef, bool isMainStream, List<Resolution> resolutions, string brand)
        {
            _chDef = chDef;
            _isMainStream = isMainStream;
            _brand = brand;
            // Clearing keeps index alignment valid when Initialize is called again for another
            // channel or stream.
            _onvifVideoSourceResolutions.Clear();
            var list = new ObservableCollection<string>();
            //Сортируем по площади кадра
            foreach (var resolution in resolutions.OrderBy(r => r.Width * r.Height))
            {
                // Ascending area order: 640x480 (307200) is listed before 1280x720 (921600).
                list.Add(ConvertResolutionToStringSpecial(resolution.Width, resolution.Height));
            }

            // Without ONVIF settings the locally built list becomes the combo box source, and
            // _onvifVideoSourceResolutions stays empty so no ONVIF lookups happen on selection.
            if (_chDef.OnvifSettings == null)
            {
                //Если это не ОНВИФ-камера, то просто используем встроенные разрешения и работаем без профилей
                _resolutionsList = list;
            }
            else
            {
                //Для ОНВИФ-камер добавляем их поддерживаемые размеры кадров, но только для тех типов потоков, для которых протокол формирует настройки
                var ss = isMainStream ? chDef.MainStreamSettings : chDef.AlternativeStreamSettings;
                // The encoder configuration is picked by the stream's format. If the camera
                // reports none for that format, the supplied resolutions are used instead, and a
                // format outside these three leaves the resolution list untouched.
                if (ss.StreamFormat == VideoStreamFormats.H264)
                {
                    if (_chDef.OnvifSettings.DeviceCaps.H264Configuration == null)
                    {
                        _resolutionsList = list;
                    }
                    else
                    {
                        // ONVIF sizes are appended to the existing list, and the locally built
                        // list is not used on this path.
                        AddOnvifResolutions(_chDef.OnvifSettings.DeviceCaps.H264Configuration);
                    }
                }
                else if (ss.StreamFormat == VideoStreamFormats.MPEG4_Part2)
                {
                    if (_chDef.OnvifSettings.DeviceCaps.Mpeg4Configuration == null)
                    {
                        _resolutionsList = list;
                    }
                    else
                    {
                        AddOnvifResolutions(_chDef.OnvifSettings.DeviceCaps.Mpeg4Configuration);
                    }
                }
                else if (ss.StreamFormat == VideoStreamFormats.MJpeg)
                {
                    if (_chDef.OnvifSettings.DeviceCaps.MjpegConfiguration == null)
                    {
                        _resolutionsList = list;
                    }
                    else
                    {
                        AddOnvifResolutions(_chDef.OnvifSettings.DeviceCaps.MjpegConfiguration);
                    }
                }
            }

            // The channel becomes the binding source before the Init methods run, and
            // InitResolutions needs the resolution list completed above.
            DataContext = chDef;
            InitResolutions();
            InitRotations();
            InitDeinterlacing();
        }

        /// <summary>
        /// Устанавливает разрешения кадров.
        /// </summary>
        private void InitResolutions()
        {
            string resolutionName;
            cbResolution.ItemsSource = _resolutionsList;
            if (_chDef.OnvifSettings == null)
            {
                // For non-ONVIF channels the saved resolution is rendered as text and searched for
                // among the combo labels.
                resolutionName = _isMainStream ? _chDef.MainStreamSettings.VideoResolution.ConvertResolutionToString() : _chDef.AlternativeStreamSettings.VideoResolution.ConvertResolutionToString();
            }
            else
            {
                if (_isMainStream)
                {
                    // ONVIF channels use the stored ONVIF resolution instead; null means none was
                    // saved, which leads to the fallback below.
                    resolutionName = _chDef.OnvifSettings.MainStreamResolution == null ? null : _chDef.OnvifSettings.MainStreamResolution.ToString();
                }
                else
                {
                    resolutionName = _chDef.OnvifSettings.AlternativeStreamResolution == null ? null : _chDef.OnvifSettings.AlternativeStreamResolution.ToString();
                }
            }

            // An empty list leaves both the combo selection and the saved resolution unchanged.
            if (_resolutionsList.Count > 0)
            {
                // Ordinal substring match: an entry is chosen if the saved name appears anywhere
                // in its label, and the first such entry wins. A null name matches nothing.
                var s = _resolutionsList.FirstOrDefault(x => resolutionName != null && x.IndexOf(resolutionName, StringComparison.Ordinal) != -1);
                if (s != null)
                {
                    cbResolution.SelectedValue = s;
                }
                else //Если ранее выбранное значение не найдено в списке возможных разрешений, то выбираем первый размер кадра из списка
                {
                    if (_isMainStream)
                    {
                        // The first entry is written back into the channel so the saved
                        // configuration agrees with what the combo box shows.
                        _chDef.MainStreamSettings.VideoResolution = _resolutionsList[0].ConvertResolutionToObject();
                    }
                    else
                    {
                        _chDef.AlternativeStreamSettings.VideoResolution = _resolutionsList[0].ConvertResolutionToObject();
                    }
                    cbResolution.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Устанавливает возможные варианты поворотов.
        /// </summary>
        private void InitRotations()
        {
            // GetEnumValues returns values sorted by numeric value, so each item's position in the
            // combo box equals the value it stands for.
            var items = typeof(RotationModes).GetEnumValues();
            for (var i = 0; i < items.Length; i++)
            {
                var item = items.GetValue(i);
                var it = new ComboBoxItem();
                // The loop index is cast to the enum to pick the localized caption; a value
                // missing from the switch gets an item without a caption.
                switch ((RotationModes)i)
                {
                    case RotationModes.None:
                        it.Content = Localization.Strings.Common.Config.SecChannel.RotationModeNone;
                        break;

                    case RotationModes.By90ClockwiseDegree:
                        it.Content = Localization.Strings.Common.Config.SecChannel.RotationModeBy90ClockwiseDegree;
                        break;

                    case RotationModes.By90AntiClockwiseDegree:
                        it.Content = Localization.Strings.Common.Config.SecChannel.RotationModeBy90AntiClockwiseDegree;
                        break;

                    case RotationModes.By180Degree:
                        it.Content = Localization.Strings.Common.Config.SecChannel.RotationModeBy180Degree;
                        break;
                }

                // Tag keeps the enum value itself, although the selection handler reads
                // SelectedIndex instead.
                it.Tag = item;
                cbRotateFrames.Items.Add(it);
            }

            if (_isMainStream)
            {
                // Selecting by the stored mode cast to int relies on item positions matching enum
                // values, as built above.
                cbRotateFrames.SelectedIndex = (int)_chDef.MainStreamRotationMode;
            }
            else
            {
                cbRotateFrames.SelectedIndex = (int)_chDef.AltStreamRotationMode;
            }
        }

        /// <summary>
        /// Активирует деинтерлейсинг. (Только у Pinetron).
        /// </summary>
        private void InitDeinterlacing()
        {
            // The check box is shown for one brand only. For every other brand it is unchecked
            // before being collapsed, so no hidden option stays switched on.
            if (_brand == "Pinetron")
            {
                cbDeinterlacing.Visibility = Visibility.Visible;
            }
            else
            {
                cbDeinterlacing.IsChecked = false;
                cbDeinterlacing.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Привязывает поля к параметрам потока.
        /// </summary>
        /// <param name="mediaStreamInfo">Объект, содержащий параметры потока.</param>
        /// <param name="subParams">Параметры субпотока.</param>
        public void UpdateBindings(MediaStream_RegInfo mediaStreamInfo, SubStreamParameters subParams)
        {
            // Without registration info all four extra-parameter panels are hidden, while the
            // additional-parameters box below is still bound.
            if (mediaStreamInfo != null)
            {
                var ts = DeviceParameters.None;
                // The device reports one flag set per stream: element 0 for the main stream,
                // element 1 for the alternative one. A missing array or element leaves the flags
                // at None.
                if (mediaStreamInfo.Capabilities.SupportedExtraParameters != null)
                {
                    if (subParams.StreamType == StreamTypes.Main && mediaStreamInfo.Capabilities.SupportedExtraParameters.Length != 0)
                    {
                        ts = mediaStreamInfo.Capabilities.SupportedExtraParameters[0];
                    }
                    else if (subParams.StreamType == StreamTypes.Alternative && mediaStreamInfo.Capabilities.SupportedExtraParameters.Length > 1)
                    {
                        ts = mediaStreamInfo.Capabilities.SupportedExtraParameters[1];
                    }
                }

                // Each flag controls one panel. With the flag set, the check box and any value
                // editor are bound two-way to subParams and shown. Without it, the matching
                // IsUsingCam property is forced true and the panel hidden. Flags
                // VideoResolution|FrameRate, for example, show the resolution and FPS panels and
                // force the camera's compression and profile.
                if ((ts & DeviceParameters.VideoResolution) != 0)
                {
                    var b = new Binding
                    {
                        Source = subParams,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("IsUsingCamResolutionSetting")
                    };

                    cbIsUsingCamResolutionSetting.SetBinding(ToggleButton.IsCheckedProperty, b);
                    pExtraParamResolution.Visibility = Visibility.Visible;
                }
                else
                {
                    // Forcing true means the camera's own setting applies to anything the device
                    // cannot let the user override.
                    subParams.IsUsingCamResolutionSetting = true;
                    pExtraParamResolution.Visibility = Visibility.Collapsed;
                }

                if ((ts & DeviceParameters.FrameRate) != 0)
                {
                    var b = new Binding
                    {
                        Source = subParams,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("IsUsingCamFrameRateSetting")
                    };

                    cbIsUsingCamFrameRateSetting.SetBinding(ToggleButton.IsCheckedProperty, b);
                    b = new Binding
                    {
                        Source = subParams,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("LiveFrameRate")
                    };

                    tbFPS.SetBinding(TextBox.TextProperty, b);
                    pExtraParamFPS.Visibility = Visibility.Visible;
                }
                else
                {
                    subParams.IsUsingCamFrameRateSetting = true;
                    pExtraParamFPS.Visibility = Visibility.Collapsed;
                }

                if ((ts & DeviceParameters.Compression) != 0)
                {
                    var b = new Binding
                    {
                        Source = subParams,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("IsUsingCamCompressionSetting")
                    };

                    cbIsUsingCamCompressionSetting.SetBinding(ToggleButton.IsCheckedProperty, b);
                    b = new Binding
                    {
                        Source = subParams,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("CompressionLevel")
                    };

                    sliderCompression.SetBinding(RangeBase.ValueProperty, b);
                    pExtraParamCompression.Visibility = Visibility.Visible;
                }
                else
                {
                    subParams.IsUsingCamCompressionSetting = true;
                    pExtraParamCompression.Visibility = Visibility.Collapsed;
                }

                if ((ts & DeviceParameters.Profile) != 0)
                {
                    var b = new Binding
                    {
                        Source = subParams,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("IsUsingCamProfileSetting")
                    };

                    cbIsUsingCamProfileSetting.SetBinding(ToggleButton.IsCheckedProperty, b);
                    pExtraParamProfile.Visibility = Visibility.Visible;
                }
                else
                {
                    subParams.IsUsingCamProfileSetting = true;
                    pExtraParamProfile.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                pExtraParamResolution.Visibility = Visibility.Collapsed;
                pExtraParamFPS.Visibility = Visibility.Collapsed;
                pExtraParamCompression.Visibility = Visibility.Collapsed;
                pExtraParamProfile.Visibility = Visibility.Collapsed;
            }

            // Bound on both branches, so AdditionalParams is editable even without registration
            // info.
            var bAdditional = new Binding
            {
                Source = subParams,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("AdditionalParams")
            };

            tbAdditional.SetBinding(TextBox.TextProperty, bAdditional);
        }

        /// <summary>
        /// Инициирует выбор поворота, записывает его в память
        /// и активирует рекомендательное окно о повороте кадра.
        /// </summary>
        private void cbRotateFrames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared; nothing is written then.
            if (cbRotateFrames.SelectedIndex != -1)
            {
                if (_isMainStream)
                {
                    // The index is cast straight to the enum, matching the item order built in
                    // InitRotations.
                    _chDef.MainStreamRotationMode = (RotationModes)cbRotateFrames.SelectedIndex;
                }
                else
                {
                    _chDef.AltStreamRotationMode = (RotationModes)cbRotateFrames.SelectedIndex;
                }

                // The warning appears only for a rotation other than the first item, on a channel
                // with analytics enabled, and never on the first selection change of this control.
                if (cbRotateFrames.SelectedIndex != 0 && _chDef.UseAnalysts && _canShowStreamRotationWarning)
                {
                    GUIcommon.ShowInfo(this, string.Format(Localization.Strings.Configurator.GeneralEditor.RotationWarning, _chDef.Name));
                }

                _canShowStreamRotationWarning = true;
            }
        }

        /// <summary>
        /// Записывает выбранный профиль потока.
        /// </summary>
        /// <param name="sender">Объект, который вызвал событие.</param>
        /// <param name="e">Класс с данными события.</param>
        private void cbProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the newly added item counts; a change with no added item leaves the saved
            // profile as it is.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // Items are plain strings, including the localized placeholder, which is saved
                // like any other profile name.
                var ps = e.AddedItems[0] as string;
                if (_isMainStream)
                {
                    _chDef.MainStreamSettings.Profile = ps;
                }
                else
                {
                    _chDef.AlternativeStreamSettings.Profile = ps;
                }
            }
        }

        /// <summary>
        /// Устанавливает для данного потока разрешение кадра.
        /// </summary>
        /// <param name="sender">Объект, который вызвал событие.</param>
        /// <param name="e">Класс с данными события.</param>
        private void cbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // The combo label is parsed back into a resolution object, so the label format
                // must stay parseable.
                var r = (e.AddedItems[0] as string).ConvertResolutionToObject();
                if (_isMainStream)
                {
                    _chDef.MainStreamSettings.VideoResolution = r;
                }
                else
                {
                    _chDef.AlternativeStreamSettings.VideoResolution = r;
                }

                // ONVIF data is updated only when the selected index lies inside the ONVIF list,
                // relying on both lists sharing order.
                if (_chDef.OnvifSettings != null && cbResolution.SelectedIndex >= 0 && cbResolution.SelectedIndex < _onvifVideoSourceResolutions.Count)
                {
                    var res = _onvifVideoSourceResolutions[cbResolution.SelectedIndex];
                    string token = null;
                    var ss = _isMainStream ? _chDef.MainStreamSettings : _chDef.AlternativeStreamSettings;
                    if (ss.StreamFormat == VideoStreamFormats.H264)
                    {
                        if (_chDef.OnvifSettings.DeviceCaps.H264Configuration != null)
                        {
                            var matchResolutionH264 = _chDef.OnvifSettings.DeviceCaps.H264Configuration.VideoEncoderResolutionsMap.Where(x => x.Value.Any(y => y.Wdith == res.Wdith && y.Height == res.Height));
                            // Among the encoder configurations offering this size, the main stream
                            // takes the first key and the alternative stream the last. With two
                            // configurations both offering 1280x720 they get different tokens;
                            // with one they share it.
                            token = _isMainStream ? matchResolutionH264.First().Key : matchResolutionH264.Last().Key;
                        }
                    }
                    else if (ss.StreamFormat == VideoStreamFormats.MPEG4_Part2)
                    {
                        if (_chDef.OnvifSettings.DeviceCaps.Mpeg4Configuration != null)
                        {
                            var matchResolutionMp4 = _chDef.OnvifSettings.DeviceCaps.Mpeg4Configuration.VideoEncoderResolutionsMap.Where(x => x.Value.Any(y => y.Wdith == res.Wdith && y.Height == res.Height));
                            token = _isMainStream ? matchResolutionMp4.First().Key : matchResolutionMp4.Last().Key;
                        }
                    }
                    else if (ss.StreamFormat == VideoStreamFormats.MJpeg)
                    {
                        if (_chDef.OnvifSettings.DeviceCaps.MjpegConfiguration != null)
                        {
                            var matchResolutionMjpg = _chDef.OnvifSettings.DeviceCaps.MjpegConfiguration.VideoEncoderResolutionsMap.Where(x => x.Value.Any(y => y.Wdith == res.Wdith && y.Height == res.Height));
                            token = _isMainStream ? matchResolutionMjpg.First().Key : matchResolutionMjpg.Last().Key;
                        }
                    }


                    // Resolution and token are stored together only when a token was found, so an
                    // unmatched format keeps the previous ONVIF choice.
                    if (!string.IsNullOrEmpty(token))
                    {
                        if (_isMainStream)
                        {
                            _chDef.OnvifSettings.MainStreamResolution = res;
                            _chDef.OnvifSettings.MainStreamResolutionToken = token;
                        }
                        else
                        {
                            _chDef.OnvifSettings.AlternativeStreamResolution = res;
                            _chDef.OnvifSettings.AlternativeStreamResolutionToken = token;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Закрывает окно.
        /// </summary>
        /// <param name="sender">Объект, который вызвал событие.</param>
        /// <param name="e">Класс с данными события.</param>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree for the hosting window; without one the click does nothing.
            var wnd = this.FindAncestor<Window>();
            if (wnd != null)
            {
                // DialogResult true tells the code that opened the window with ShowDialog that the
                // edits are accepted.
                wnd.DialogResult = true;
                wnd.Close();
            }
        }

        /// <summary>
        /// Устанавливает профиль по умолчанию в ПОТОКИ.
        /// </summary>
        private void SetDefaultProfile()
        {
            //UpdateProfiles может вызывать этот метод из другого потока
            var defaultProfile = new[] { Localization.Strings.Configurator.StreamVideoOptions.Profile };
            // Queued on the combo box's dispatcher at the plugin priority, so the UI change
            // happens after this method returns, on the UI thread.
            cbProfile.Dispatcher.BeginInvoke(new Action<string[]>(profile =>
            {
                // A single placeholder item replaces any list, and camera profile use is forced on
                // and locked because no real profile can be picked.
                cbProfile.ItemsSource = defaultProfile;
                cbProfile.SelectedIndex = 0;
                if (cbIsUsingCamProfileSetting.IsChecked == false)
                {
                    cbIsUsingCamProfileSetting.IsChecked = true;
                }

                cbIsUsingCamProfileSetting.IsEnabled = false;
            }), SDKCommon.DefaultPluginDispatcherPriority, defaultProfile);
        }

        #region UpdateProfiles

        public void UpdateProfiles(SecChannel chDef, StreamTypes streamType)
        {
            // Only device types with the camera-control capability get a profile query. The check
            // reads the channel stored by Initialize, so Initialize must have run first.
            if (DeviceRecognition.Instance.Devices[_chDef.DevTypeId].Capabilities.HasFlag(DevType_Capabilities.CAMERA_CONTROL_SERVICE))
            {
                _streamType = streamType;
                // The service is built from the channel passed in, using its connection and
                // sub-stream parameters.
                _csp = DeviceRecognition.Instance.Devices[chDef.DevTypeId]
                    .GetCameraService(chDef.ExtractConnectionParameters(), chDef.ExtractSubStreamParameters());

                // Copying, the placeholder and the capability request run off the UI thread; every
                // UI change goes through the dispatcher.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Values are copied before the request begins so they are in place
                        // whenever GetCapabilitiesCallback runs.
                        _mainStreamProfile = chDef.MainStreamSettings.Profile;
                        _altStreamProfile = chDef.AlternativeStreamSettings.Profile;
                        _isUsingCamProfileMainStream = chDef.MainStreamSettings.IsUsingCamProfileSetting;
                        _isUsingCamProfileAltStream = chDef.AlternativeStreamSettings.IsUsingCamProfileSetting;
                        // The placeholder is shown first so the combo box has an entry while the
                        // camera answers.
                        SetDefaultProfile();
                        _csp.BeginGetCapabilities(GetCapabilitiesCallback, null);
                    }
                    catch (Exception ex)
                    {
                        // A failure is passed to ProcessException and not rethrown, so the task
                        // ends quietly.
                        ex.ProcessException("{1B2A0472-CCB7-4B89-A3A3-DCED1B2D82D6}");
                    }
                });
            }
        }

        /// <summary>
        /// Completes the capability request. A failed request is treated like missing capabilities
        /// and falls back to the placeholder.
        /// </summary>
        private void GetCapabilitiesCallback(IAsyncResult asyncResult)
        {
            try
            {
                _deviceCapabilities = _csp.EndGetCapabilities(asyncResult);
            }
            catch (Exception ex)
            {
                _deviceCapabilities = null;
                ex.ProcessException("{B1A7A926-522C-4AF3-8A01-F1E73328EB63}");
            }

            if (_deviceCapabilities != null) //Извлекаем профили из возможностей камеры
            {
                // List and control updates are queued to the UI dispatcher, since this callback
                // may run on another thread.
                cbProfile.Dispatcher.BeginInvoke(new Action<ObservableCollection<string>>(plist =>
                {
                    // The shared list is reused rather than replaced, so it is cleared first to
                    // avoid duplicates when capabilities arrive again.
                    _profilesList.Clear();
                    if (_deviceCapabilities.CamerasProfiles != null)
                    {
                        foreach (var p in _deviceCapabilities.CamerasProfiles)
                        {
                            _profilesList.Add(p);
                        }

                        cbIsUsingCamProfileSetting.IsEnabled = true;
                        // The main or alternative copy is chosen by the stream type passed to
                        // UpdateProfiles.
                        var profile = _streamType == StreamTypes.Main ? _mainStreamProfile : _altStreamProfile;
                        var usingCamProfile = _streamType == StreamTypes.Main ? _isUsingCamProfileMainStream : _isUsingCamProfileAltStream;
                        cbProfile.ItemsSource = _profilesList;
                        if (!string.IsNullOrEmpty(profile) || profile != Localization.Strings.Configurator.StreamVideoOptions.Profile)
                        {
                            // The saved profile is selected together with its saved "use camera
                            // profile" flag. If the camera no longer lists it, the first profile
                            // is selected and the check box keeps its state.
                            if (_profilesList.IndexOf(profile) != -1) //Если выбранный профиль есть в списке, устанавливаем его в настройках
                            {
                                cbProfile.SelectedIndex = _profilesList.IndexOf(profile);
                                cbIsUsingCamProfileSetting.IsChecked = usingCamProfile;
                            }
                            else
                            {
                                cbProfile.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            cbProfile.SelectedIndex = 0;
                        }
                    }
                    else //Если профиля для камеры не нашли, создаем профиль по умолчанию
                    {
                        // With no profile list from the camera, the same placeholder state as
                        // SetDefaultProfile is built here directly: one item, check box forced on
                        // and locked.
                        _profilesList.Add(Localization.Strings.Configurator.StreamVideoOptions.Profile);
                        cbProfile.ItemsSource = _profilesList;
                        cbProfile.SelectedIndex = 0;
                        if (cbIsUsingCamProfileSetting.IsChecked == false)
                        {
                            cbIsUsingCamProfileSetting.IsChecked = true;
                        }

                        cbIsUsingCamProfileSetting.IsEnabled = false;
                    }
                }), SDKCommon.DefaultPluginDispatcherPriority, _profilesList);
            }
            else
            {
                // A failed query reverts to the placeholder profile.
                SetDefaultProfile();
            }
        }

        #endregion UpdateProfiles
    }
}
