/*
 * Presents a UI element full screen, with double-click, inner-control and close-button options,
 * and reports hiding and closing through events.
 */
using System;

namespace Gardalor.GUI
{
    public interface IFullScreenController
    {
        event Action FullScreenClosed;
        event Action PresentedElementHidden;

        void Hide();
        void Present(object uiElement, bool enableDoubleClick, bool enableManyControlsInsideIfNeeded, bool showCloseButton);

        object PresentedUiElement { get; }
    }
}
