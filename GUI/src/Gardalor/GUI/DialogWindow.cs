using System.Windows;
using System.Windows.Controls;
using GUISDK.Controls;
using GUISDK.Helpers;

namespace Gardalor.GUI
{
    /// <summary>A styled dialog around a piece of content, with OK (DialogResult true) and Cancel below it.</summary>
    public class DialogWindow : McStyledWindow
    {
        private readonly Button _cancel;

        public DialogWindow(DependencyObject owner, string title, UIElement content)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            var ownerWindow = AncestorHelper.FindAncestor<Window>(owner) ?? AncestorHelper.FindActiveWindow();
            if (ownerWindow != null && ownerWindow.IsVisible)
            {
                Owner = ownerWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            var ok = new Button { Content = "OK", MinWidth = 80, IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            var cancel = _cancel = new Button { Content = "Cancel", MinWidth = 80, IsCancel = true, Margin = new Thickness(8, 0, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(content);
            Content = panel;
        }

        /// <summary>Whether the Cancel button shows (a dialog that only shows something has OK alone).</summary>
        public bool IsCancelButtonVisible
        {
            get { return _cancel.Visibility == Visibility.Visible; }
            set { _cancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
