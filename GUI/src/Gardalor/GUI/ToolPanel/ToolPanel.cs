using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GUISDK;
using GUISDK.SidePanel;
using GUISDK.Themes;

namespace Gardalor.GUI
{
    /// <summary>
    /// The side panel of a player window: its buttons one under the other and, beside them, the content of the
    /// selected button. Selecting a button shows its content (a button without content only acts); selecting it
    /// again hides the content when the button allows it.
    /// </summary>
    public class ToolPanel : DockPanel
    {
        private readonly StackPanel _buttons = new StackPanel { Background = StyleDictionary.DarkGrayBrush };
        private readonly ContentControl _content = new ContentControl();
        private readonly List<ISidePanelButton> _items = new List<ISidePanelButton>();
        private ISidePanelButton _selected;

        public ToolPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            SetDock(_buttons, Dock.Left);
            Children.Add(_buttons);
            Children.Add(_content);
            SizeChanged += (s, e) => _items.ForEach(b => b.OnResizedSidePanel(e));
        }

        public void Initialize(IEnumerable<ISidePanelButton> buttons)
        {
            foreach (var button in buttons)
            {
                var item = button;
                _items.Add(item);
                var element = item as UIElement;
                if (element != null)
                    _buttons.Children.Add(element);
                item.SelectedByUser += () => OnSelectedByUser(item);
            }
        }

        private void OnSelectedByUser(ISidePanelButton button)
        {
            if (button == _selected)
            {
                if (button.CanUnselect)
                    Select(null);
                return;
            }
            ICloseableContent content = button.GetContent();
            if (content != null)
                Select(button, content);
        }

        private void Select(ISidePanelButton button, ICloseableContent content = null)
        {
            if (_selected != null)
                _selected.IsSelected = false;
            _selected = button;
            if (button != null)
                button.IsSelected = true;
            _content.Content = content;
        }
    }
}
