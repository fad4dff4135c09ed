/*
 * A dialog for choosing the stream type, video format and resolution of a camera substream,
 * collected in one SubStreamParameters object that is both the data context and the Result. The
 * constructor fills the resolution list. It hides the stream-type selector when the map has a
 * single stream type, and the format selector when parameters do not depend on format. Choosing a
 * stream type refills the format list from the parameters map. Choosing a format shows only the
 * extra-parameter panels that format can tune and forces the camera's own value for the rest.
 * Apply is enabled only while at least one "use camera setting" box is cleared.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Gardalor;
namespace Configurator.TabCameras.TabConnection
{
    /// <summary>
    /// Логика взаимодействия для CameraSettingsEditor.xaml
    /// </summary>
    public partial class CameraSettingsEditor : Window
    {
        /// <summary>
        /// Maps each stream type to its formats, and each format to flags naming which parameters
        /// of that format can be tuned. The selection handlers read it.
        /// </summary>
        private readonly Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>>_paramsMap;
        /// <summary>
        /// Starts on the main stream. The selection handlers write the user's choices into this
        /// instance.
        /// </summary>
        private readonly SubStreamParameters _subParams = new SubStreamParameters(Gardalor.StreamTypes.Main);

        public CameraSettingsEditor(IEnumerable<Resolution> resolutions, Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> paramsMap, bool paramsMapFormatIndependent)
        {
            InitializeComponent();
            _paramsMap = paramsMap;
            // A map with a single stream type offers no choice, so its selector is hidden.
            PStreamTypeParam.Visibility = paramsMap.Count == 1 ?Visibility.Collapsed : Visibility.Visible;
            PStreamFormatParam.Visibility = paramsMapFormatIndependent ? Visibility.Collapsed : Visibility.Visible;
            var resolutionStrings = new ObservableCollection<String>();
            foreach (var resolution  in resolutions)
            {
                // Produces text such as "1920 x 1080". cbResolution_SelectionChanged parses this
                // text back with Resolution.FromString, so the two must agree on the layout.
                resolutionStrings.Add(string.Format("{0} x {1}", resolution.Width, resolution.Height));
            }
            CbResolution.ItemsSource = resolutionStrings;
            CbResolution.SelectedIndex = 0;
            // Runs after InitializeComponent, because the check boxes exist only once the XAML has
            // been loaded.
            CheckBoxSubscriptionsForCheckedChanged();
        }
        

        private void cbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems holds the newly selected resolution text built in the constructor.
            var dimension = (String)e.AddedItems[0];
            _subParams.VideoResolution =Resolution.FromString(dimension);
        }

        /// <summary>
        /// Assigning the list also selects its first entry, which cbStreamType_SelectionChanged
        /// treats as the main stream.
        /// </summary>
        public ObservableCollection<string> StreamTypes
        {
            set
            {
                CbStreamType.ItemsSource = value;
                CbStreamType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The same instance the dialog edits and binds. Read it after the dialog closes with
        /// DialogResult true.
        /// </summary>
        public SubStreamParameters Result
        {
            get { return _subParams; }
        }
        private void bApply_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            const bool defaultValue = true;
            // If any box is indeterminate, the button is left as it is.
            if (CbIsUsingCamResolutionSetting.IsChecked == null ||
                CbIsUsingCamFrameRateSetting.IsChecked == null || CbIsUsingCamCompressionSetting.IsChecked == null)
            {
                return;
            }
            // Apply stays disabled while all three boxes keep the camera's settings. For example,
            // with all three checked the value is !(true && true && true), which is false.
            // Clearing any one box makes it true.
            BApply.IsEnabled = !(CbIsUsingCamResolutionSetting.IsChecked.GetValueOrDefault(defaultValue) &&
                                 CbIsUsingCamFrameRateSetting.IsChecked.GetValueOrDefault(defaultValue) &&
                                 CbIsUsingCamCompressionSetting.IsChecked.GetValueOrDefault(defaultValue));
        }

        private void CheckBoxSubscriptionsForCheckedChanged()
        {
            CbIsUsingCamResolutionSetting.Unchecked+= CheckBox_CheckedChanged;
            CbIsUsingCamResolutionSetting.Checked+= CheckBox_CheckedChanged;

            CbIsUsingCamFrameRateSetting.Unchecked+= CheckBox_CheckedChanged;
            CbIsUsingCamFrameRateSetting.Checked+= CheckBox_CheckedChanged;

            
            CbIsUsingCamCompressionSetting.Unchecked+= CheckBox_CheckedChanged;
            CbIsUsingCamCompressionSetting.Checked+= CheckBox_CheckedChanged;
        }

        private void bApply_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the dialog's controls to the same object that Result returns.
            DataContext = _subParams;
        }

        private void cbStreamType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var formatValues = new ObservableCollection<VideoStreamFormats>();
            // Index 0 maps to the main stream and any other index to the alternative one, so the
            // stream type list must be ordered with the main stream first.
            var type = CbStreamType.SelectedIndex == 0 ? Gardalor.StreamTypes.Main : Gardalor.StreamTypes.Alternative;

            // With an empty map, the format list is left unchanged.
            if ( _paramsMap.Count <= 0)
            {
                return;
            }
            
            foreach (var pair in _paramsMap[type].Keys)
            {
                formatValues.Add(pair);
            }
            
            // A stream type whose map has no formats disables the format panel and clears its
            // list.
            if (formatValues.Count != 0)
            {
                PStreamFormatParam.IsEnabled = true;
                CbStreamFormats.ItemsSource = formatValues;
                _subParams.StreamType = type;
                // If index 0 is already selected, assigning it again raises no selection change.
                // The format handler is then called directly so the panels match the new stream
                // type. Its arguments are not used, so nulls are acceptable.
                if (CbStreamFormats.SelectedIndex != 0)
                {
                    CbStreamFormats.SelectedIndex = 0;
                }
                else
                {
                    cbStreamFormats_SelectionChanged(null, null);
                }
            }
            else
            {
                PStreamFormatParam.IsEnabled = false;
                CbStreamFormats.ItemsSource = null;
            }
        }

        private void cbStreamFormats_SelectionChanged(object sender,
                                                      SelectionChangedEventArgs e)
        {
            // Same index rule as in cbStreamType_SelectionChanged: index 0 is the main stream.
            var type = CbStreamType.SelectedIndex == 0 ? Gardalor.StreamTypes.Main : Gardalor.StreamTypes.Alternative;
            // -1 means nothing is selected, for example while the list is being replaced.
            if (CbStreamFormats.SelectedIndex == -1) return;

            var format = (VideoStreamFormats) CbStreamFormats.SelectedValue;
            _subParams.StreamFormat = format;
            // MJPEG counts as having no tunable parameters and is not looked up in the map, so all
            // three panels are hidden.
            var state = format == VideoStreamFormats.MJPEG ? DeviceParameters.Null : _paramsMap[type][format];
            
            // Each parameter missing from the flags hides its panel and sets the camera's own
            // value, so a hidden option never carries an override.
            if ((state & DeviceParameters.Resolution) == DeviceParameters.Null)
            {
                _subParams.IsUsingCamResolutionSetting = true;
                PExtraParamResolution.Visibility = Visibility.Collapsed;
            }
            else
            {
                PExtraParamResolution.Visibility = Visibility.Visible;
            }

            if ((state & DeviceParameters.FramesPerSecond) == DeviceParameters.Null)
            {
                _subParams.IsUsingCamFrameRateSetting = true;
                PExtraParamFps.Visibility = Visibility.Collapsed;
            }
            else
            {
                PExtraParamFps.Visibility = Visibility.Visible;
            }

            if ((state & DeviceParameters.Compression) == DeviceParameters.Null)
            {
                _subParams.IsUsingCamCompressionSetting = true;
                PExtraParamCompression.Visibility = Visibility.Collapsed;
            }
            else
            {
                PExtraParamCompression.Visibility = Visibility.Visible;
            }
        }
    }
}
