using System;
using System.Windows;
using System.Windows.Controls;
using GUISDK;
using GUISDK.Controls;

namespace Gardalor.GUI
{
    /// <summary>Content of a side panel that the user may take out into its own window (undock).</summary>
    public interface IUndockableContent : ICloseableContent
    {
        bool IsUndockable { get; }

        /// <summary>Raised once the content has left the panel for its own window.</summary>
        event Action Undocked;
    }

    /// <summary>
    /// Side panel content under a title bar; when undockable, the bar's button moves the content into its own
    /// window (the panel then drops it), when closeable its other button closes it.
    /// </summary>
    public class UndockableContent : ContentControl, IUndockableContent
    {
        private readonly FrameworkElement _content;

        public UndockableContent(string title, bool isUndockable, bool isCloseable, FrameworkElement content)
        {
            IsUndockable = isUndockable;
            _content = content;
            var bar = new DockPanel();
            if (isCloseable)
                bar.Children.Add(Button("×", (s, e) => Dispose(), Dock.Right));
            if (isUndockable)
                bar.Children.Add(Button("⇱", (s, e) => Undock(title), Dock.Right));
            bar.Children.Add(new TextBlock { Text = title, Margin = new Thickness(4) });
            var panel = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            panel.Children.Add(bar);
            panel.Children.Add(content);
            Content = panel;
        }

        public bool IsUndockable { get; private set; }

        public event Action Undocked;

        private void Undock(string title)
        {
            ((Panel)_content.Parent).Children.Remove(_content);
            new McStyledWindow { Title = title, Content = _content, SizeToContent = SizeToContent.WidthAndHeight }.Show();
            var handler = Undocked;
            if (handler != null)
                handler();
        }

        private static Button Button(string text, RoutedEventHandler click, Dock dock)
        {
            var button = new Button { Content = text, MinWidth = 24 };
            button.Click += click;
            DockPanel.SetDock(button, dock);
            return button;
        }

        public void Dispose()
        {
            var disposable = _content as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            Content = null;
        }
    }
}
