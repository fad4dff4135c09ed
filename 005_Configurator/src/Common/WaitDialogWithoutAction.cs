using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Configurator.Common
{
    /// <summary>
    /// The configurator's wait dialog: a small window on its own UI thread, so that it stays alive while the caller
    /// works on its thread. It shows the current message and the progress over the prepared steps.
    /// </summary>
    public class WaitDialogWithoutAction : IWaitDialog
    {
        private readonly object _sync = new object();
        private int _stepsCount;
        private int _step;
        private string _message = string.Empty;
        private Dispatcher _dispatcher;
        private Window _window;
        private TextBlock _text;
        private ProgressBar _progress;

        public int StepsCount
        {
            get { lock (_sync) return _stepsCount; }
        }

        public int Step
        {
            get { lock (_sync) return _step; }
        }

        public string Message
        {
            get { lock (_sync) return _message; }
        }

        public void Show(bool topmost = false)
        {
            EnsureWindow(topmost);
            Update();
        }

        public void ShowAndRun(int stepsCount, string message, bool canCancel = false, string details = "")
        {
            PrepareForLongOperations(stepsCount, message);
            Show();
        }

        public void PrepareForLongOperations(int stepsCount, string message)
        {
            lock (_sync)
            {
                _stepsCount = stepsCount;
                _step = 0;
                _message = message ?? string.Empty;
            }
            Update();
        }

        public void StartLongOperation(string message)
        {
            lock (_sync)
            {
                _step = Math.Min(_step + 1, Math.Max(_stepsCount, 1));
                _message = message ?? string.Empty;
            }
            Update();
        }

        public void Hide()
        {
            Invoke(() => _window.Hide());
        }

        public void ReShow()
        {
            Invoke(() => _window.Show());
        }

        public void Close()
        {
            Dispatcher dispatcher;
            lock (_sync)
            {
                dispatcher = _dispatcher;
                _dispatcher = null;
            }
            if (dispatcher == null)
                return;
            dispatcher.BeginInvoke(new Action(() =>
            {
                _window.Close();
                dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            }));
        }

        private void EnsureWindow(bool topmost)
        {
            lock (_sync)
            {
                if (_dispatcher != null)
                    return;
                using (var ready = new ManualResetEvent(false))
                {
                    var thread = new Thread(() =>
                    {
                        CreateWindow(topmost);
                        _dispatcher = Dispatcher.CurrentDispatcher;
                        ready.Set();
                        Dispatcher.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.WaitOne();
                }
            }
        }

        private void CreateWindow(bool topmost)
        {
            _text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
            _progress = new ProgressBar { Height = 14, Margin = new Thickness(12, 0, 12, 12), Minimum = 0 };
            var panel = new StackPanel();
            panel.Children.Add(_text);
            panel.Children.Add(_progress);
            _window = new Window
            {
                Content = panel,
                Width = 360,
                SizeToContent = SizeToContent.Height,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
                Topmost = topmost
            };
            _window.Show();
        }

        private void Update()
        {
            Invoke(() =>
            {
                lock (_sync)
                {
                    _text.Text = _message;
                    _progress.Maximum = Math.Max(_stepsCount, 1);
                    _progress.Value = _step;
                }
            });
        }

        private void Invoke(Action action)
        {
            Dispatcher dispatcher;
            lock (_sync)
                dispatcher = _dispatcher;
            if (dispatcher != null)
                dispatcher.BeginInvoke(action);
        }
    }
}
