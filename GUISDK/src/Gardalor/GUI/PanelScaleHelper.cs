namespace Gardalor.GUI
{
    /// <summary>
    /// Sizes a visualizer's text to the drawing panel: the font grows and shrinks with the panel's
    /// width, and on a panel too small for readable text the text is left out.
    /// </summary>
    public class PanelScaleHelper
    {
        /// <summary>The font size on a panel of the reference width.</summary>
        public const double ReferenceFontSize = 14;

        /// <summary>The panel width that the reference font size is meant for.</summary>
        public const double ReferenceWidth = 640;

        /// <summary>Below this size the text is not drawn.</summary>
        public const double MinReadableFontSize = 7;

        public double GetFontSize(double panelWidth)
        {
            return panelWidth <= 0 ? 0 : ReferenceFontSize * panelWidth / ReferenceWidth;
        }

        public bool IsTextVisible(double panelWidth)
        {
            return GetFontSize(panelWidth) >= MinReadableFontSize;
        }
    }
}
