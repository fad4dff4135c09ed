using System.Windows;
using System.Windows.Controls;
using GUISDK.Helpers;
using GUISDK.Themes;

namespace GUISDK.Controls
{
    /// <summary>The buttons of a message box. Ok and Button0 (a single first button) are OK under other names.</summary>
    public enum McMessageBoxButton
    {
        OK = 0,
        Ok = OK,
        Button0 = OK,
        OKCancel = 1,
        YesNo = 2,
        YesNoCancel = 3,
        YesCancel = 4
    }

    /// <summary>What a message box tells. Warn is Warning under another name; SystemModal boxes stay on top of every window.</summary>
    public enum MessageBoxType
    {
        Information = 0,
        StatusInformation = 1,
        Question = 2,
        Warning = 3,
        Warn = Warning,
        Error = 4,
        SystemModal = 5
    }

    /// <summary>Message boxes in the client's style, shown over the window of the element that asks.</summary>
    public static class McMessageBox
    {
        public static MessageBoxResult Show(DependencyObject owner, string text, string caption = "",
            McMessageBoxButton buttons = McMessageBoxButton.OK, MessageBoxType type = MessageBoxType.Information)
        {
            var result = buttons == McMessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            if (buttons == McMessageBoxButton.YesNo)
                result = MessageBoxResult.No;

            var window = new McStyledWindow
            {
                Title = caption ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                MaxWidth = 600,
                Topmost = type == MessageBoxType.SystemModal
            };
            var ownerWindow = type == MessageBoxType.SystemModal ? null
                : AncestorHelper.FindAncestor<Window>(owner) ?? AncestorHelper.FindActiveWindow();
            if (ownerWindow != null && ownerWindow.IsVisible)
            {
                window.Owner = ownerWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var answer in GetAnswers(buttons))
            {
                var button = new Button { Content = answer.ToString(), MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
                button.IsDefault = answer == MessageBoxResult.OK || answer == MessageBoxResult.Yes;
                button.IsCancel = answer == MessageBoxResult.Cancel || (answer == MessageBoxResult.No && buttons == McMessageBoxButton.YesNo);
                var chosen = answer;
                button.Click += (s, e) =>
                {
                    result = chosen;
                    window.Close();
                };
                buttonPanel.Children.Add(button);
            }

            var content = new StackPanel { Margin = new Thickness(16) };
            content.Children.Add(new TextBlock
            {
                Text = text ?? string.Empty,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 16),
                Style = type == MessageBoxType.Error ? StyleDictionary.ErrorTextBlockStyle : StyleDictionary.MainTextBlockStyle
            });
            content.Children.Add(buttonPanel);
            window.Content = content;
            window.ShowDialog();
            return result;
        }

        /// <summary>Tells the user something; one OK button.</summary>
        public static void ShowInfo(DependencyObject owner, string text)
        {
            Show(owner, text, string.Empty, McMessageBoxButton.OK, MessageBoxType.Information);
        }

        /// <summary>Asks the user to confirm; true on Yes.</summary>
        public static bool ConfirmDlg(DependencyObject owner, string text)
        {
            return Show(owner, text, string.Empty, McMessageBoxButton.YesNo, MessageBoxType.Question) == MessageBoxResult.Yes;
        }

        private static MessageBoxResult[] GetAnswers(McMessageBoxButton buttons)
        {
            switch (buttons)
            {
                case McMessageBoxButton.OKCancel:
                    return new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                case McMessageBoxButton.YesNo:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No };
                case McMessageBoxButton.YesNoCancel:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                case McMessageBoxButton.YesCancel:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.Cancel };
                default:
                    return new[] { MessageBoxResult.OK };
            }
        }
    }
}
