/*
 * Keeps a bindable list of network-port rows for one channel and fills in each row's result as
 * checks complete. When the descriptions provider reports a change, the list is rebuilt from the
 * channel's general settings. When the availability checker reports a port, the row with the same
 * localized name gets IsSuccess, which ends its processing state and shows advice on failure. Stop
 * marks every remaining row as no longer processing without giving it a result, and Dispose
 * detaches both event handlers attached in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Configurator.Annotations;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using CamDiagnosticStrings = Localization.Strings.Configurator.CamDiagnostic;

namespace Configurator.Diagnostic.LogVisualizer.ViewModel
{
    internal class PortsCheckerViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Rows are added, removed and cleared in place, so bound lists update through
        /// collection-change events; replacing the whole collection goes through the PortsStatus
        /// setter.
        /// </summary>
        private ObservableCollection<CurrentActionViewModel> _portsStatus = new ObservableCollection<CurrentActionViewModel>();

        private readonly NetworkPortsCollectionAvailabilityChecker _portsCollectionChecker;
        private readonly INetworkPortsDescriptionsProvider _descriptionsProvider;
        private readonly ChannelConnectionSettings _channelConnectionSettings;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<CurrentActionViewModel> PortsStatus
        {
            get { return _portsStatus; }
            set
            {
                // Reference comparison means assigning the same instance raises nothing, while a
                // different collection with equal contents still notifies.
                if (ReferenceEquals(value, _portsStatus))
                {
                    return;
                }
                _portsStatus = value;
                OnPropertyChanged();
            }
        }

        internal PortsCheckerViewModel(NetworkPortsCollectionAvailabilityChecker portsCollectionChecker, 
                                       INetworkPortsDescriptionsProvider descriptionsProvider,
                                       ChannelConnectionSettings channelConnectionSettings)
        {
            _portsCollectionChecker = portsCollectionChecker;
            _portsCollectionChecker.PortChecked += OnPortChecked;

            _descriptionsProvider = descriptionsProvider;
            _channelConnectionSettings = channelConnectionSettings;
            // Nothing is filled in here; the list stays empty until the provider first raises
            // PortsDescriptionsChanged.
            _descriptionsProvider.PortsDescriptionsChanged += OnPortsDescriptionsChanged;
        }

        /// <summary>
        /// Rebuilds the list from scratch each time the descriptions change. Only ChannelGeneralSettings
        /// settings are handled; for any other settings type the list is left empty.
        /// </summary>
        private void OnPortsDescriptionsChanged()
        {
            // Skips Clear on an empty list, which would otherwise still raise a reset
            // notification.
            if (PortsStatus.Count != 0)
            {
                PortsStatus.Clear();
            }
            var generalSes = _channelConnectionSettings.ChannelGeneralSettings as ChannelGeneralSettings;
            if (generalSes == null)
            {
                return;
            }
            // Each description becomes a fresh row in processing state, so a rebuild discards any
            // results already shown.
            var descriptions = _descriptionsProvider.GetPortsDescriptions(generalSes.SecChannel, true);
            foreach (var portDescription in descriptions)
            {
                PortsStatus.Add(ConvertPortDescriptionToCurrentAction(portDescription));
            }
        }

        private void OnPortChecked(object sender, NetworkPortCheckedEventArgs networkPortCheckedEventArgs)
        {
            // Rows are matched by localized port name, so names must be unique in the list. A result
            // for a port with no row, for example after Clear, is ignored; if two rows share a name
            // only the first is updated.
            var currentPort = PortsStatus.FirstOrDefault(x => x.ActionName == networkPortCheckedEventArgs.PortDescription.LocalizedPortName);
            if (currentPort == null)
            {
                return;
            }
            currentPort.IsSuccess = networkPortCheckedEventArgs.IsPortAvailable;
        }

        public void Clear()
        {
            PortsStatus.Clear();
        }

        public void Stop()
        {
            // Rows that already got a result are unaffected, as IsSuccess had already set this to
            // false. Unchecked rows stop showing progress but keep IsSuccess false and their
            // advice hidden.
            foreach (var currentActionViewModel in PortsStatus)
            {
                currentActionViewModel.IsProccessing = false;
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            _portsCollectionChecker.PortChecked -= OnPortChecked;
            _descriptionsProvider.PortsDescriptionsChanged -= OnPortsDescriptionsChanged;
        }

        private CurrentActionViewModel ConvertPortDescriptionToCurrentAction(NetworkPortDescription portDescription)
        {
            // The advice names the port and is shown only once IsSuccess is set to false, which
            // makes IsAdviceVisible true.
            return new CurrentActionViewModel(portDescription.LocalizedPortName, portDescription.LocalizedComment)
                {
                    Advice = string.Format(CamDiagnosticStrings.UnavaliablePortsFound, portDescription.LocalizedPortName)
                };
        }
    }
}
