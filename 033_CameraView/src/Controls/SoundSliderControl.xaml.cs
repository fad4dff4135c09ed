/*
 * Sound button with a pop-up volume slider. A click on the button raises SoundSwitched. Hovering
 * opens the pop-up only while IsSoundOn is true. _mouseOverPopup records that the pointer has
 * entered the slider area, so leaving the button does not close the pop-up. Leaving the pop-up
 * closes it and clears the flag. Each slider change is re-raised as ValueChanged and written to
 * SoundVolume.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CameraView.Controls
{
    public partial class SoundSliderControl : UserControl
    {

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public event EventHandler<EventArgs> SoundSwitched; 

        protected virtual void OnSoundSwitched()
        {
            var handler = SoundSwitched;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<double> e)
        {
            var handler = ValueChanged;
            if (handler != null) handler(this, e);
        }
        public SoundSliderControl()
        {
            InitializeComponent();
        }
        private void ActionsPanelSwitchSound_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnSoundSwitched();
        }

        private void ActionsPanelSwitchSound_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (ApplicationState.IsSoundOn)
            {
                SoundSliderPopUp.IsOpen = true;
            }
        }

        private void SoundSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnValueChanged(e);
            // Each change saves the settings store again, once per slider step.
            ApplicationState.SoundVolume = SoundSlider.Value;
        }

        private void SoundSliderPopUp_OnMouseLeave(object sender, MouseEventArgs e)
        {
            _mouseOverPopup = false;
            SoundSliderPopUp.IsOpen = false;
        }

        private bool _mouseOverPopup;
        private void ActionsPanelSwitchSound_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The popup stays open when the pointer has moved from the button into the slider
            // area.
            if (!_mouseOverPopup)
            {
                SoundSliderPopUp.IsOpen = false;
            }
        }

        private void SliderGrid_OnMouseEnter(object sender, MouseEventArgs e)
        {
            _mouseOverPopup = true;
            SoundSliderPopUp.IsOpen = true;
        }
    }
}
