/*
 * Represents one diagnostic step shown as a row, such as a port check. It has a name, a tip, an
 * advice text and a state that starts as processing and ends as success or failure. Setting
 * IsSuccess both records the result and drives the other flags: it ends processing and shows
 * advice only on failure.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Configurator.Annotations;

namespace Configurator.Diagnostic.LogVisualizer.ViewModel
{
    internal class CurrentActionViewModel : INotifyPropertyChanged
    {
        #region Private fields

        private string _actionName;
        private string _actionTip;
        private string _advice;
        private bool _isSuccess;
        /// <summary>
        /// Starts true, so a new row shows as in progress until IsSuccess is set or IsProccessing
        /// is cleared directly.
        /// </summary>
        private bool _isProccessing = true;
        private bool _isAdviceVisible;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public string ActionName
        {
            get { return _actionName; }
            set
            {
                if (value == _actionName)
                {
                    return;
                }
                _actionName = value;
                OnPropertyChanged();
            }
        }

        public string ActionTip
        {
            get { return _actionTip; }
            set
            {
                if (value == _actionTip)
                {
                    return;
                }
                _actionTip = value;
                OnPropertyChanged();
            }
        }
        public string Advice
        {
            get { return _advice; }
            set
            {
                if (value == _advice)
                {
                    return;
                }
                _advice = value;
                OnPropertyChanged();
            }
        }
        public bool IsSuccess
        {
            get { return _isSuccess; }
            set
            {
                // These run before the equality check, so they take effect even when the value is
                // unchanged. On a new row _isSuccess is already false, so setting IsSuccess to
                // false raises no IsSuccess change, yet IsProccessing becomes false and
                // IsAdviceVisible becomes true.
                IsProccessing = false;
                IsAdviceVisible = !value;
                if (value == _isSuccess)
                {
                    return;
                }
                _isSuccess = value;
                OnPropertyChanged();
            }
        }

        public bool IsProccessing
        {
            get { return _isProccessing; }
            set
            {
                if (value == _isProccessing)
                {
                    return;
                }
                _isProccessing = value;
                OnPropertyChanged();
            }
        }

        public bool IsAdviceVisible
        {
            get { return _isAdviceVisible; }
            set
            {
                if (value == _isAdviceVisible)
                {
                    return;
                }
                _isAdviceVisible = value;
                OnPropertyChanged();
            }
        }

        public CurrentActionViewModel(string actionName, string actionTip = "")
        {
            // Goes through the setters, but nothing can be subscribed yet, so no PropertyChanged
            // is observed; actionTip defaults to an empty string.
            ActionName = actionName;
            ActionTip = actionTip;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
