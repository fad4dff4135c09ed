using System.Windows.Controls;
using GUISDK.Controls;

namespace Gardalor.GUI
{
    /// <summary>The "?" help button with a caption and a text shown when the pointer rests on it.</summary>
    public class HelpButtonControl : HelpButton
    {
        private readonly TextBlock _caption = new TextBlock { FontWeight = System.Windows.FontWeights.Bold };
        private readonly TextBlock _text = new TextBlock { TextWrapping = System.Windows.TextWrapping.Wrap, MaxWidth = 350 };

        public HelpButtonControl()
        {
            var panel = new StackPanel();
            panel.Children.Add(_caption);
            panel.Children.Add(_text);
            ToolTip = panel;
        }

        public string ToolTipCaption
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }

        public string ToolTipText
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }
    }
}
