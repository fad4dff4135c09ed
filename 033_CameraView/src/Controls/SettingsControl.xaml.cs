/*
 * Dialog that edits the display settings held in ApplicationState. On opening it reloads the
 * stored values and shows them in radio buttons, checkboxes and the frame rate box. The confirm
 * handler copies the controls back, persists them, pushes the new frame rate to the cameras and
 * switches language if it changed while the dialog was open. The debug controls stay hidden unless
 * ShowDebugInfo is stored as true or Alt+K is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SolveTro;

namespace CameraView.Controls
{
    public partial class SettingsControl : ChildWindow
    {
       
        /// <summary>
        /// Short language code captured at opening and compared on confirm to decide whether a
        /// switch is needed.
        /// </summary>
        private string _lastLang;

        public SettingsControl()
        {
            InitializeComponent();
            SetSettings();
        }

        private void SetSettings()
        {
            // Reloading first makes the dialog show the stored values rather than unsaved
            // in-memory ones.
            ApplicationState.LoadSettings();
         
            switch (ApplicationState.RatioValue.Ratio)
            {
                case ApplicationState.RatioValues.Uniform:
                    RbtnRatioUniform.IsChecked = true;
                    break;
                case ApplicationState.RatioValues.Fill:
                    RbtnRatioFill.IsChecked = true;
                    break;
                case ApplicationState.RatioValues.Auto:
                    RbtnRatioAuto.IsChecked = true;
                    break;
            }
            CbEnableH264.IsChecked = ApplicationState.EnableH264;
            NumFrameRate.Value = ApplicationState.FrameRate;
            CbShowDebugInfo.IsChecked = ApplicationState.ShowDebugInfo;
            if (ApplicationState.ShowDebugInfo)
            {
                ShowDebugInfo();
            }
            _lastLang = ClChangeLanguage.GetShortLanguage();

        }

        private void ShowDebugInfo()
        {
            CbShowDebugInfo.Visibility = Visibility.Visible;
            // Debug mode also allows a frame rate of 0.
            NumFrameRate.Minimum = 0;
            CbEnableH264.Visibility = Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Auto, Fill and Uniform are checked in that order. If none is checked, Ratio keeps
            // its previous value. The shared RatioSettings object is changed in place, so
            // SaveSettings stores this same instance.
            if (RbtnRatioAuto.IsChecked == true)
            {
                ApplicationState.RatioValue.Ratio = ApplicationState.RatioValues.Auto;
            }
            if (RbtnRatioFill.IsChecked == true)
            {
                ApplicationState.RatioValue.Ratio = ApplicationState.RatioValues.Fill;

            }
            if (RbtnRatioUniform.IsChecked == true)
            {
                ApplicationState.RatioValue.Ratio = ApplicationState.RatioValues.Uniform;

            }
            // The cast truncates, so 12.7 becomes 12.
            ApplicationState.FrameRate = (int)NumFrameRate.Value;
            ApplicationState.EnableH264 = CbEnableH264.IsChecked ?? false;
            ApplicationState.ShowDebugInfo = CbShowDebugInfo.IsChecked ?? false;
            ApplicationState.SaveSettings();
            // MelneDor is null until a manager exists. The fps update is then skipped, but the
            // saved value still applies.
            if (ApplicationState.MelneDor != null)
            {
                ApplicationState.MelneDor.UpdateFpsOnAllCamers(ApplicationState.FrameRate);
            }
            // Only a changed language code triggers a switch. Reopening with the same language
            // does nothing.
            if (_lastLang != ClChangeLanguage.GetShortLanguage())
            {
                ClChangeLanguage.SwitchToSelectedLanguage();
            }

            // Setting DialogResult closes the ChildWindow and reports confirmation to its caller.
            DialogResult = true;
        }


        private void UIElement_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.Key == Key.K)
            {
                ShowDebugInfo();
            }
        }

    }
}
