/*
 * Wraps one port description for editing in the setup window. It keeps the entered value, its
 * range check, its default-port flag and the last availability result. Edits are written straight
 * into the shared description, so the availability checker always probes the value currently
 * shown. Setting a value clears both the availability result and the default flag, so any code
 * that wants them set must assign them after the value.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.GUI;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.NetworkPortsSetup.ViewModel
{
    internal class NetworkPortDescriptionViewModel : BaseViewModel
    {
        private readonly NetworkPortDescription _networkPortDescription;
        private readonly INetworkPortAvailabilityChecker _portChecker;
        /// <summary>
        /// Captured once, so the reset command returns to the descriptor's default even after
        /// edits.
        /// </summary>
        private readonly int _defaultPortValue;

        private const int MaxPort = IPEndPoint.MaxPort;

        public NetworkPortDescriptionViewModel(NetworkPortDescription networkPortDescription, INetworkPortAvailabilityChecker portChecker)
        {
            _networkPortDescription = networkPortDescription;
            _portChecker = portChecker;
            _defaultPortValue = networkPortDescription.PortDefaultValue;

            PortKey = networkPortDescription.PortKey;
            PortValue = networkPortDescription.PortValue;
            // Must follow the PortValue assignment above, whose setter forces this flag to false.
            IsUsingDefaultPort = !networkPortDescription.IsExternallyDefined;
            PortName = networkPortDescription.LocalizedPortName;
            Comment = networkPortDescription.LocalizedComment;

            ResetToDefaultSettingsCommand = new RelayCommand(ResetToDefaultPortValue);
        }

        public int PortKey { get; }

        public string PortName { get; }

        public string Comment { get; }

        public ICommand ResetToDefaultSettingsCommand { get; }

        public bool? IsPortAvailable
        {
            get => NotifyPropertyGet(() => IsPortAvailable);

            set
            {
                NotifyPropertySet(() => IsPortAvailable, value);

                // null means not yet checked and shows the not-verified text; true clears the
                // message; false shows the unavailable text.
                if (!value.HasValue)
                    ValidationMessage = Strings.GUI.SetupNetworkPortsWindow.PortNotVerified;
                else
                    ValidationMessage = value.Value ? string.Empty : Strings.GUI.SetupNetworkPortsWindow.PortUnavailable;
            }
        }

        public bool IsPortCorrect
        {
            get => NotifyPropertyGet(() => IsPortCorrect);
            set => NotifyPropertySet(() => IsPortCorrect, value);
        }

        public string ValidationMessage
        {
            get => NotifyPropertyGet(() => ValidationMessage);
            set => NotifyPropertySet(() => ValidationMessage, value);
        }

        public int? PortValue
        {
            get => NotifyPropertyGet(() => PortValue);
            set
            {
                // An empty value is stored as 0 in the description.
                _networkPortDescription.PortValue = value.GetValueOrDefault();
                NotifyPropertySet(() => PortValue, value);

                IsUsingDefaultPort = false;
                IsPortAvailable = null;

                // Accepts 1 through MaxPort - 1. A null value compares as false and so is
                // incorrect, which disables OK in the window.
                IsPortCorrect = value > 0 && value < MaxPort;
            }
        }

        public bool IsUsingDefaultPort
        {
            get => NotifyPropertyGet(() => IsUsingDefaultPort);
            set => NotifyPropertySet(() => IsUsingDefaultPort, value);
        }

        public async Task CheckPortAvailabilityAsync()
        {
            IsPortAvailable = await _portChecker.CheckNetworkPortAvailibilityAsync(_networkPortDescription);
        }

        /// <summary>
        /// Sets the default value first and only then raises the default flag, because the value
        /// setter would clear it. The new value is then probed behind a wait dialog.
        /// </summary>
        private async void ResetToDefaultPortValue(object o)
        {
            PortValue = _defaultPortValue;
            IsUsingDefaultPort = true;

            var waitDialog = new Common.WaitDialogWithoutAction();
            waitDialog.ShowAndRun(1, Strings.GUI.SetupNetworkPorts.CheckPortsAvailibility);

            await CheckPortAvailabilityAsync();

            waitDialog.Close();
        }
    }
}
