using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Themes;

namespace Gardalor.GUI
{
    /// <summary>The work that a wait dialog runs; what it returns becomes the dialog's Result.</summary>
    public delegate object WaitDialogAction(IWaitDialogProgress host);

    /// <summary>The dialog as the running work sees it.</summary>
    public interface IWaitDialogProgress
    {
        /// <summary>Shows another message in the box (from any thread).</summary>
        void SetStatusText(string text);
    }

    /// <summary>How a wait dialog looks: message and bar, a small box, or the bar alone.</summary>
    public enum WaitDialogStyle
    {
        Default = 0,
        Compact = 1,
        Progress = 2
    }

    /// <summary>
    /// Runs work off the UI thread while a modal "please wait" box stands over the owner's window.
    /// Run returns when the work is done, with its result in Result; an exception of the work is
    /// thrown again by Run. The box appears only if the work takes longer than the delay.
    /// </summary>
    public class WaitDialog : IWaitDialogProgress, IDisposable
    {
        private readonly DependencyObject _owner;
        private string _message;
        private TextBlock _messageText;
        private readonly WaitDialogAction _action;
        private readonly bool _canCancel;
        private readonly WaitDialogStyle _style;
        private readonly int _showDelay;
        private Window _window;

        public WaitDialog(DependencyObject owner, string message, WaitDialogAction action,
            bool canCancel = false, WaitDialogStyle style = WaitDialogStyle.Default, int showDelay = 0)
        {
            _owner = owner;
            _message = message;
            _action = action;
            _canCancel = canCancel;
            _style = style;
            _showDelay = showDelay;
        }

        /// <summary>What the work returned.</summary>
        public object Result { get; private set; }

        /// <summary>The user closed the box before the work was done (only where cancelling is allowed).</summary>
        public bool IsCancelled { get; private set; }

        public void Run()
        {
            var task = Task.Run(() => _action(this));
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(_showDelay))
            {
                bool finished = false;
                _window = CreateWindow();
                _window.Closing += (s, e) =>
                {
                    if (finished)
                        return;
                    if (_canCancel)
                        IsCancelled = true;
                    else
                        e.Cancel = true;
                };
                // Posted to the dialog's own message loop, so it runs only once the box is shown.
                task.ContinueWith(t => _window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    finished = true;
                    _window.Close();
                })));
                _window.ShowDialog();
                if (IsCancelled)
                    return;
            }

            try
            {
                Result = task.Result;
            }
            catch (AggregateException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public void SetStatusText(string text)
        {
            _message = text;
            var messageText = _messageText;
            if (messageText != null)
                messageText.Dispatcher.BeginInvoke(new Action(() => messageText.Text = text ?? string.Empty));
            else if (_window != null)
                _window.Dispatcher.BeginInvoke(new Action(() => _window.Title = text ?? string.Empty));
        }

        public void Dispose()
        {
            if (_window != null && _window.IsVisible)
                _window.Dispatcher.Invoke(new Action(() => _window.Close()));
        }

        private Window CreateWindow()
        {
            var window = new McStyledWindow
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = System.Windows.WindowStyle.ToolWindow
            };
            var owner = AncestorHelper.FindAncestor<Window>(_owner) ?? AncestorHelper.FindActiveWindow();
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            var panel = new StackPanel { Margin = new Thickness(_style == WaitDialogStyle.Compact ? 8 : 16) };
            if (_style != WaitDialogStyle.Progress)
                panel.Children.Add(_messageText = new TextBlock { Text = _message ?? string.Empty, Style = StyleDictionary.MainTextBlockStyle, Margin = new Thickness(0, 0, 0, 8) });
            else
                window.Title = _message ?? string.Empty;
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 8, MinWidth = _style == WaitDialogStyle.Compact ? 160 : 280 });
            window.Content = panel;
            return window;
        }
    }
}
