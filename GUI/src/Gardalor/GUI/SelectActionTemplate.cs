using System.Windows;
using System.Windows.Controls;

namespace Gardalor.GUI
{
    /// <summary>
    /// The frame of a dialog's content (the older configurator screens' dialogs): a title, a subtitle that is
    /// hidden while empty, and the content below them.
    /// </summary>
    public class SelectActionTemplate : UserControl
    {
        private readonly TextBlock _title = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
        private readonly TextBlock _subTitle = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4), Visibility = Visibility.Collapsed };
        private readonly ContentControl _content = new ContentControl();

        public SelectActionTemplate()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(_title, Dock.Top);
            DockPanel.SetDock(_subTitle, Dock.Top);
            panel.Children.Add(_title);
            panel.Children.Add(_subTitle);
            panel.Children.Add(_content);
            Content = panel;
        }

        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        public string SubTitle
        {
            get { return _subTitle.Text; }
            set
            {
                _subTitle.Text = value;
                _subTitle.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public FrameworkElement TemplateContent
        {
            get { return _content.Content as FrameworkElement; }
            set { _content.Content = value; }
        }

        /// <summary>Takes the content out (so that it can be shown elsewhere after the dialog).</summary>
        public void ClearContent()
        {
            _content.Content = null;
        }
    }
}
