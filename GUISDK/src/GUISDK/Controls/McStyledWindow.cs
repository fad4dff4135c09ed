using System;
using System.Windows;
using GUISDK.Themes;

namespace GUISDK.Controls
{
    /// <summary>
    /// A window in the client's style. With IsBlackoutEffectEnabled its owner is dimmed while it
    /// is open.
    /// </summary>
    public class McStyledWindow : Window
    {
        private double _ownerOpacity = 1;

        public McStyledWindow()
        {
            Style = StyleDictionary.WindowStyle;
            ShowInTaskbar = false;
        }

        public bool IsBlackoutEffectEnabled { get; set; }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (IsBlackoutEffectEnabled && Owner != null)
            {
                _ownerOpacity = Owner.Opacity;
                Owner.Opacity = _ownerOpacity / 2;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (IsBlackoutEffectEnabled && Owner != null)
                Owner.Opacity = _ownerOpacity;
            base.OnClosed(e);
        }
    }
}
