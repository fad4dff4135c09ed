using System;
using System.Windows;

namespace GUISDK.SidePanel
{
    /// <summary>A button of a side panel: the user selects it, and the panel shows its content beside itself.</summary>
    public interface ISidePanelButton : IDisposable
    {
        string Text { get; }

        bool IsSelected { get; set; }

        /// <summary>The panel is narrow: the button shows its picture only.</summary>
        bool IsShortcutView { get; set; }

        /// <summary>A second click on the selected button hides its content.</summary>
        bool CanUnselect { get; }

        event Action SelectedByUser;

        /// <summary>What the panel shows while the button is selected; null for a button that only acts.</summary>
        ICloseableContent GetContent();

        void OnResizedSidePanel(SizeChangedEventArgs sizeChangedEventArgs);
    }
}
