/*
 * Code-behind for the archive thinning panel. It keeps the ArchiveThinningSettingsVm taken from
 * the DataContext and reacts to the first layer's enable checkbox by updating the view model, the
 * H.264 help button and the second layer's visibility. When thinning is turned on or off, it moves
 * deepness values between the min/max editors and the two layer editors. On focus loss the editors
 * are passed to NormalizingArchiveThinningSettingsHelper, deepness first and fps second.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabCameras.TabArchive
{
    public partial class ChannelArchiveThinningSettings
    {
        public ChannelArchiveThinningSettings()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            // Checked and Unchecked share one handler, which reads IsChecked itself.
            ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.Checked += CheckBoxArchiveThinningEnabledOnChecked;
            ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.Unchecked += CheckBoxArchiveThinningEnabledOnChecked;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becomes null for any other context type; the checkbox handler then returns early.
            _vm = e.NewValue as ArchiveThinningSettingsVm;
        }

        private void OnArchiveThinningSettingsFocusLost(object sender, RoutedEventArgs e)
        {
            NormalizingArchiveThinningSettingsHelper.NormalizeArchiveThinningDeepnessSettings(
                sender, MinDeepnessEditor, MaxDeepnessEditor, ArchiveThinningLayerSettingsEditor1, ArchiveThinningLayerSettingsEditor2);

            NormalizingArchiveThinningSettingsHelper.NormalizeArchiveThinningFpsSettings(
                sender, ArchiveThinningLayerSettingsEditor1, ArchiveThinningLayerSettingsEditor2);
        }
        private void CheckBoxArchiveThinningEnabledOnChecked(object sender, RoutedEventArgs e)
        {
            if (_vm == null)
            {
                return;
            }
            // The help button shows only for a non-MJPEG archive stream while
            // CheckBoxArchiveThinningEnabled is checked.
            var isH264 = !_vm.ChannelArchiveSettings.IsArchivingStreamMjpeg()
                                  && CheckBoxArchiveThinningEnabled.IsChecked == true;
            ArchiveThinningLayerSettingsEditor1.ArchiveThinningH264HelpButton.Visibility = isH264 ? Visibility.Visible : Visibility.Collapsed;
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            var isChecked = checkBox.IsChecked;
            ArchiveThinningEnabled = isChecked;
            ArchiveThinningLayerSettingsEditor2.Visibility = isChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Write-only; the setter uses _vm without a null check, so the caller must ensure it is
        /// set.
        /// </summary>
        private bool? ArchiveThinningEnabled
        {
            set
            {
                _vm.Layer1Enabled = value;
                if (value == true)
                {
                    ThinningSettingsTurnOn();
                }
                else
                {
                    ThinningSettingsTurnOff();
                }
            }
        }

        private void ThinningSettingsTurnOff()
        {
            // The max editor takes the deepness of layer 2 when that layer is checked, otherwise
            // that of layer 1.
            if (ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked == true)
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
            ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.IsChecked = _vm.Layer1Enabled;
            // Turns a null check state into false.
            ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked = ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked == true;

            var isFirstLayerEnabled = ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.IsChecked;
            var isSecondLayerEnabled = ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked;

            ArchiveThinningLayerSettingsEditor2.Visibility = isFirstLayerEnabled == true ? Visibility.Visible : Visibility.Collapsed;

            // Example: with min 10 and prevMax 30 and both layers on, the max editor becomes 10,
            // layer 2 gets 30 and layer 1 gets (10 + 30) / 2 = 20, both with a minimum of 10.
            var prevMax = MaxDeepnessEditor.Current;
            var min = MinDeepnessEditor.Current;

            MaxDeepnessEditor.Current = min;

            if (isSecondLayerEnabled == true)
            {
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Current = prevMax;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Min = min;

                var currentDeepness = (min + prevMax)/2.0;

                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Current = currentDeepness;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Min = min;
            }
            else if (isFirstLayerEnabled == true)
            {
                // With only the first layer on, both layer editors are bounded to min..prevMax,
                // e.g. 10..30.
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Max = prevMax;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Min = min;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Max = prevMax;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Min = min;
            }
        }

        private ArchiveThinningSettingsVm _vm;
    }
}
