using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Gardalor.GUI
{
    /// <summary>
    /// A square button that can stay down: a toggable one changes IsToggled at each press (drawn dark while toggled).
    /// Pressed is raised after the state changed.
    /// </summary>
    public class SkinnedButton : Border
    {
        private bool _isToggled;
        private ImageSource _unpressedSkin;
        private ImageSource _pressedSkin;

        public event EventHandler Pressed;

        public SkinnedButton()
        {
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            CornerRadius = new CornerRadius(2);
            UpdateLook();
        }

        /// <summary>A press toggles the button instead of only clicking it.</summary>
        public bool IsToggable { get; set; }

        /// <summary>The picture shown while the button is not toggled (none: the plain look).</summary>
        public ImageSource UnpressedSkin
        {
            get { return _unpressedSkin; }
            set
            {
                _unpressedSkin = value;
                UpdateLook();
            }
        }

        /// <summary>The picture shown while the button is toggled (none: the plain look).</summary>
        public ImageSource PressedSkin
        {
            get { return _pressedSkin; }
            set
            {
                _pressedSkin = value;
                UpdateLook();
            }
        }

        /// <summary>The mouse holds the button down.</summary>
        public bool IsPressed { get; set; }

        public bool IsToggled
        {
            get { return _isToggled; }
            set
            {
                _isToggled = value;
                UpdateLook();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            IsPressed = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsPressed)
                return;
            IsPressed = false;
            if (IsToggable)
                IsToggled = !IsToggled;
            Pressed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsPressed = false;
        }

        private void UpdateLook()
        {
            Background = _isToggled ? Brushes.DimGray : Brushes.WhiteSmoke;
            var skin = _isToggled ? PressedSkin : UnpressedSkin;
            if (skin != null)
                Child = new Image { Source = skin };
        }
    }
}
