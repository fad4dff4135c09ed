/*
 * Shows a modal window that edits the detection mode of a settings object in place while the
 * channel's live video plays. Three bool properties stand for the radio buttons and are bound with
 * the window itself as DataContext. Each getter decodes the DetectSmoke/DetectFire pair, and each
 * setter writes that pair. UpdateSettings opens the window over the active window and reports
 * whether the user accepted it.
 */
using System;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Common;
using Gardalor.GUI;
using GUISDK;
using System.Linq;
using GUISDK.Themes;
using Localization;
using SmokeFireDetectorLogic;

namespace SmokeFireDetector.Client.Configurator
{
    /// <summary>
    /// Interaction logic for SmokeFireDetectorSettingsEditor.xaml
    /// </summary>
    public partial class SmokeFireDetectorSettingsEditor : Window
    {
        /// <summary>
        /// The object passed in is edited directly, so a caller that wants to drop changes on
        /// cancel must pass a copy.
        /// </summary>
        readonly SmokeFireDetectorSettings _settings;


        public SmokeFireDetectorSettingsEditor(Guid channelId, ISettingsHost settingsHost, SmokeFireDetectorSettings settings)
        {
            _settings = settings;
            InitializeComponent();
            
            // Setting the DataContext to the window makes the radio button properties below the
            // binding source.
            DataContext = this;

            RtViewer.Play(channelId);
        }

        #region Binding Values

        public bool SmokeDetectorRadioButton
        {
            // Each getter matches exactly one pair of flags, so at most one button is checked, and
            // none is checked when both flags are false.
            get { return  _settings.DetectSmoke && !_settings.DetectFire; }
            set
            {
                // Only true writes the flags, so a false sent by the button that is losing its
                // check cannot undo the choice made by the newly checked one.
                if (!value) return;

                _settings.DetectSmoke = true;
                _settings.DetectFire = false;
            }
        }

        public bool FireDetectorRadioButton
        {
            get { return !_settings.DetectSmoke && _settings.DetectFire; }
            set
            {
                if (!value) return;

                _settings.DetectSmoke = false;
                _settings.DetectFire = true;
            }
        }

        public bool SmokeAndFireDetectorRadioButton
        {
            get { return _settings.DetectSmoke && _settings.DetectFire; }
            set
            {
                if (!value) return;

                _settings.DetectSmoke = true;
                _settings.DetectFire = true;
            }
        }

        #endregion

        public static bool UpdateSettings(Guid channelId, ISettingsHost settingsHost, ref SmokeFireDetectorSettings settings)
        {
            // If no window is active, Owner is null and the dialog opens without an owner.
            var editor = new SmokeFireDetectorSettingsEditor(channelId, settingsHost, settings)
            {
                Owner = Application.Current?.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
            };
            // ShowDialog returns a nullable bool, so only an explicit true counts as accepted and
            // both false and null count as cancel.
            return editor.ShowDialog() == true;
        }
    }
}
