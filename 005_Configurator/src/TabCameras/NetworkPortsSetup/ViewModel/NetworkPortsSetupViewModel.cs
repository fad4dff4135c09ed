/*
 * Backs the network ports window by building one item view model per port description, all sharing
 * one availability checker, and running their checks. Pressing OK first re-checks every port and
 * asks the user before saving if any port is unavailable. It then stores each port's value and
 * user-defined flag in the channel connection settings, as a dictionary keyed by port key. OK is
 * enabled only while every entered value is in range.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Configurator.TabCameras.NetworkPortsSetup.View;
using Strings = Localization.Strings;
using GUISDK.GuiEngine;
using Localization;

namespace Configurator.TabCameras.NetworkPortsSetup.ViewModel
{
    [View(typeof(NetworkPortsSetupView))]
    internal class NetworkPortsSetupViewModel : ViewModelWithOkCancelOptions
    {
        private readonly global::ChannelConnectionSettings _channelConnectionSettings;
        private readonly IUserInteractiveService _userInteractiveService;

        public NetworkPortsSetupViewModel(global::ChannelConnectionSettings channelConnectionSettings,
            INetworkPortAvailabilityChecker networkPortAvailabilityChecker,
            System.Collections.Generic.IEnumerable<NetworkPortDescription> portDescriptions,
            IUserInteractiveService userInteractiveService) : base(Strings.GUI.SetupNetworkPortsWindow.Title)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _userInteractiveService = userInteractiveService;
            PortsDescriptionsCollection = new ObservableCollection<NetworkPortDescriptionViewModel>();
            foreach (var networkPortDescription in portDescriptions)
            {
                var networkPortDescriptionViewModel = new NetworkPortDescriptionViewModel(networkPortDescription, networkPortAvailabilityChecker);
                PortsDescriptionsCollection.Add(networkPortDescriptionViewModel);
            }

            CheckAvailabilityPorts = new RelayCommand(CheckAvailabilityPortsAsync);
        }

        public ObservableCollection<NetworkPortDescriptionViewModel> PortsDescriptionsCollection { get; }

        public ICommand CheckAvailabilityPorts { get; }

        /// <summary>
        /// Entry point for the check command. It is async void so the command can start it, and the
        /// wait dialog closes once all ports have been checked.
        /// </summary>
        public async void CheckAvailabilityPortsAsync(object o)
        {
            var waitDialog = CreateAndShowCheckingPortsWaitDialog();

            await CheckPortsCollectionAvailabilityAsync();

            waitDialog.Close();
        }
        
        public async Task CheckPortsCollectionAvailabilityAsync()
        {
            // Ports are probed one after another, each awaited before the next, so a slow remote
            // connect delays the rest.
            foreach (var networkPortDescriptionViewModel in PortsDescriptionsCollection)
            {
                await networkPortDescriptionViewModel.CheckPortAvailabilityAsync();
            }
        }

        protected override async Task<bool> TryProcessOkAsync()
        {
            var waitDialog = CreateAndShowCheckingPortsWaitDialog();

            await CheckPortsCollectionAvailabilityAsync();

            waitDialog.Close();

            // Only a result that is explicitly false triggers the question. After the re-check
            // above every port holds a result, and a refusal keeps the window open without saving.
            if (PortsDescriptionsCollection.Any(x => x.IsPortAvailable.HasValue && !x.IsPortAvailable.Value)
                && !_userInteractiveService.CanSaveWithSomeUnavaliablePortsForCamera())
            {
                return false;
            }

            _channelConnectionSettings.ExternalNetworkPorts = GetUserDefinedPorts();

            return true;
        }

        protected override bool CanProcessOk(object o)
        {
            // An empty collection passes, since All is true for no items.
            return PortsDescriptionsCollection.All(portDescroption => portDescroption.IsPortCorrect);
        }

        private System.Collections.Generic.Dictionary<int, ExternalNetworkPortInfo> GetUserDefinedPorts()
        {
            // The saved flag is the inverse of IsUsingDefaultPort. PortContainersCollectionFactory
            // reads it back as IsExternallyDefined, which the item view model inverts again on the
            // next opening, so a port left at its default stays marked as default. An empty value
            // is saved as 0.
            return PortsDescriptionsCollection.ToDictionary(portDescriptionViewModel => portDescriptionViewModel.PortKey,
                portDescriptionViewModel =>
                    new ExternalNetworkPortInfo(portDescriptionViewModel.PortValue.GetValueOrDefault(), !portDescriptionViewModel.IsUsingDefaultPort));
        }

        private WaitDialogWithoutAction CreateAndShowCheckingPortsWaitDialog()
        {
            var waitDialog = new WaitDialogWithoutAction();
            waitDialog.ShowAndRun(1, Strings.GUI.SetupNetworkPorts.CheckPortsAvailibility);
            return waitDialog;
        }
    }
}
