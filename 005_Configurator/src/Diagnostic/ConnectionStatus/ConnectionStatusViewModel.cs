using System;
using System.ComponentModel;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.Diagnostic.ConnectionStatus
{
    /// <summary>The result of a camera's connection test: None before any result, Undefined while it runs.</summary>
    public enum ErrorType
    {
        None,
        Undefined,
        Success,
        Warning,
        Error,
    }

    /// <summary>Tells the connection status from the states of the camera's streams.</summary>
    internal interface IStreamConnectionValidator
    {
        ErrorType GetConnectionStatus();
    }

    /// <summary>
    /// The status line of a camera's connection test: the streams' status after each device event, an error when
    /// the camera refuses the login or none of its ports answers, and the link to the connection log.
    /// </summary>
    internal class ConnectionStatusViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly IStreamConnectionValidator _validator;
        private ErrorType _status;
        private bool _isAuthorizationError;
        private bool _allPortsUnavailable;

        public ConnectionStatusViewModel(IStreamConnectionValidator validator)
        {
            _validator = validator;
            OpenJournalCommand = new RelayCommand(o => OpenJournal?.Invoke());
        }

        public event Action OpenJournal;

        public event Action<ErrorType> ConnectionStatusChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand OpenJournalCommand { get; }

        public ErrorType Status
        {
            get { return _status; }
            private set
            {
                if (_status == value)
                    return;
                _status = value;
                OnPropertyChanged(nameof(Status));
                ConnectionStatusChanged?.Invoke(value);
            }
        }

        public bool IsAuthorizationError
        {
            get { return _isAuthorizationError; }
            private set
            {
                _isAuthorizationError = value;
                OnPropertyChanged(nameof(IsAuthorizationError));
            }
        }

        public bool AllPortsAreUnavailable
        {
            get { return _allPortsUnavailable; }
            private set
            {
                _allPortsUnavailable = value;
                OnPropertyChanged(nameof(AllPortsAreUnavailable));
            }
        }

        /// <summary>Takes the status of the streams after the event (the streams' view model has processed it).</summary>
        public void ProcessEvent(RawEvent rawEvent)
        {
            if (rawEvent is DeviceUnauthorizedErrorEvent)
                IsAuthorizationError = true;
            else if (rawEvent is DeviceEstablishedPhysicalConnectionEvent)
                IsAuthorizationError = false;
            Status = AllPortsAreUnavailable || IsAuthorizationError ? ErrorType.Error : _validator.GetConnectionStatus();
        }

        public void OnStartConnection()
        {
            IsAuthorizationError = false;
            Status = ErrorType.Undefined;
        }

        public void AllPortsUnavailable()
        {
            AllPortsAreUnavailable = true;
            Status = ErrorType.Error;
        }

        public void UnavailablePortFound()
        {
            if (Status == ErrorType.Success)
                Status = ErrorType.Warning;
        }

        public void ClearIfAllPortsUnavailable()
        {
            if (!AllPortsAreUnavailable)
                return;
            AllPortsAreUnavailable = false;
            Status = IsAuthorizationError ? ErrorType.Error : _validator.GetConnectionStatus();
        }

        public void Clear()
        {
            AllPortsAreUnavailable = false;
            IsAuthorizationError = false;
            Status = ErrorType.None;
        }

        public void Dispose()
        {
            OpenJournal = null;
            ConnectionStatusChanged = null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
