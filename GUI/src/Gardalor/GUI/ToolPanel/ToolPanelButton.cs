using System;
using System.Windows;
using System.Windows.Controls;
using GUISDK;
using GUISDK.SidePanel;

namespace Gardalor.GUI
{
    /// <summary>A button of the tool panel that only acts: its text, selected by a click.</summary>
    public class ToolPanelButton : Button, ISidePanelButton
    {
        public ToolPanelButton(string text)
        {
            Text = text;
            Content = text;
            Click += (s, e) => SelectedByUser?.Invoke();
        }

        public string Text { get; private set; }

        public bool IsSelected { get; set; }

        public bool IsShortcutView { get; set; }

        public bool CanUnselect
        {
            get { return false; }
        }

        public event Action SelectedByUser;

        public ICloseableContent GetContent()
        {
            return null;
        }

        public void OnResizedSidePanel(SizeChangedEventArgs sizeChangedEventArgs)
        {
        }

        public void Dispose()
        {
            SelectedByUser = null;
        }
    }
}
