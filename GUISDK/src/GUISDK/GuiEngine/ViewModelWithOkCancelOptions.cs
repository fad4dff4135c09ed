using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace GUISDK.GuiEngine
{
    /// <summary>
    /// A view model shown in a window with OK and Cancel: OK asks TryProcessOkAsync, Cancel asks
    /// TryProcessCancel, and the window closes when the answer is yes.
    /// </summary>
    public abstract class ViewModelWithOkCancelOptions : BaseViewModel, IDisposable
    {
        protected ViewModelWithOkCancelOptions(string header)
        {
            Header = header;
            OkCommand = new RelayCommand(async o => await ProcessOkAsync(), CanProcessOk);
            CancelCommand = new RelayCommand(o => ProcessCancel(), CanProcessCancel);
        }

        /// <summary>The window title.</summary>
        public string Header { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>Raised when the view model is done: true after OK, false after Cancel.</summary>
        public event Action<bool> CloseRequested;

        /// <summary>Raised when OK was applied (before the window closes).</summary>
        public event Action SuccesfullyOk;

        /// <summary>Raised when Cancel was accepted (before the window closes).</summary>
        public event Action SuccesfullyCancel;

        protected virtual bool CanProcessOk(object o)
        {
            return true;
        }

        public virtual bool CanProcessCancel(object o)
        {
            return true;
        }

        /// <summary>Applies what the user entered; false keeps the window open.</summary>
        protected virtual Task<bool> TryProcessOkAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>Drops what the user entered; false keeps the window open.</summary>
        protected virtual bool TryProcessCancel()
        {
            return true;
        }

        /// <summary>Cancels as the Cancel button does; false when the view model keeps the window open.</summary>
        public bool ProcessCancel()
        {
            if (!TryProcessCancel())
                return false;
            SuccesfullyCancel?.Invoke();
            CloseRequested?.Invoke(false);
            return true;
        }

        public virtual void Dispose()
        {
        }

        /// <summary>Has the Cancel button ask again whether it may cancel.</summary>
        protected void NotifyCanCancelChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>OK as the OK button does (a view model that finishes its own work ends itself this way).</summary>
        protected async void OnOk(object o)
        {
            await ProcessOkAsync();
        }

        private async Task ProcessOkAsync()
        {
            if (!await TryProcessOkAsync())
                return;
            SuccesfullyOk?.Invoke();
            CloseRequested?.Invoke(true);
        }
    }
}
