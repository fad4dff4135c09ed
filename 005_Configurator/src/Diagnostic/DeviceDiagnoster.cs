/*
 * Runs connection diagnostics for one camera channel and shows the results through three view
 * models: statistics, a connection log and a connection status summary. The constructor connects a
 * port availability checker and a ping tool to these view models. It also forwards the status
 * model's events as DeviceTestingResultChanged and OpenTestingResults. Start clears the stop flag,
 * launches pinging if enabled, and runs a first port check on the thread pool. ProcessEvent then
 * passes each raw device event to all three view models and repeats the port check on some
 * disconnect and connection-attempt events. Stop sets the flag again so later events are dropped,
 * and Dispose detaches this object's handlers from the checker and descriptions provider.
 */
namespace Configurator.Diagnostic
{
    using System;
    using System.Collections.Generic;
    using Gardalor;
    using Gardalor.RealTimeFrameProviding;
    using ConnectionStatus;
    using LogVisualizer.ViewModel;
    using Localization;
    using Strings = Localization.Strings;
    using StatisticCollector;
    using StatisticCollector.Model;
    using StatisticCollector.ViewModel;
    using TabCameras.NetworkPortsSetup;
    using TabCameras.NetworkPortsSetup.Model;
    using Task = System.Threading.Tasks.Task;

    internal class DeviceDiagnoster : IDisposable
    {
        private readonly NetworkPortsCollectionAvailabilityChecker _networkPortsAvailabilityChecker;
        private readonly NetworkDiagnosticTool _networkDiagnosticTool;

        public event Action<ErrorType> DeviceTestingResultChanged;
        public event Action OpenTestingResults;

        public LogVisualizerViewModel LogViewModel { get; }

        public StatisticViewModel StatisticViewModel { get; }

        public ConnectionStatusViewModel ConnectionStatusViewModel { get; }
        /// <summary>
        /// Port list that every check uses. It is read at construction and replaced whenever the
        /// provider reports a change, so a check started after that uses the new list.
        /// </summary>
        private IEnumerable<NetworkPortDescription> _portsDescriptions;
        private readonly INetworkPortsDescriptionsProvider _descriptionsProvider;
        private readonly ChannelConnectionSettings _channelConnectionSettings;

        /// <summary>
        /// Starts as true, so events that arrive before Start are ignored. It is volatile so a
        /// write from Start or Stop is seen by a ProcessEvent call on another thread.
        /// </summary>
        private volatile bool _terminated = true;

        /// <summary>
        /// The older camera editor's diagnoster: one for the channels it shows in turn. Its port checker factory and
        /// descriptions provider answer for the editor's current channel, so the channel handed on here is an empty one.
        /// </summary>
        public DeviceDiagnoster(IPingSenderFactory pingerFactory, INetworkPortAvailabilityCheckerFactory networkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider descriptionsProvider)
            : this(pingerFactory, networkPortAvailabilityCheckerFactory, descriptionsProvider, new ChannelConnectionSettings(new Gardalor.Config.SecChannel()))
        {
        }

        public DeviceDiagnoster(IPingSenderFactory pingerFactory, INetworkPortAvailabilityCheckerFactory networkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider descriptionsProvider, ChannelConnectionSettings channelConnectionSettings)
        {
            if (pingerFactory == null)
            {
                throw new ArgumentNullException("pingerFactory");
            }

            if (networkPortAvailabilityCheckerFactory == null)
            {
                throw new ArgumentNullException("networkPortAvailabilityCheckerFactory");
            }

            if (descriptionsProvider == null)
            {
                throw new ArgumentNullException("descriptionsProvider");
            }
            
            // The settings must hold ChannelGeneralSettings, because the ports to check come
            // from its SecChannel. A null channelConnectionSettings throws NullReferenceException
            // here.
            var generalSettings = channelConnectionSettings.ChannelGeneralSettings as ChannelGeneralSettings;
            if (generalSettings == null)
            {
                throw new GardalorException("expected ChannelConnectionSettings");
            }

            _networkPortsAvailabilityChecker = new NetworkPortsCollectionAvailabilityChecker(networkPortAvailabilityCheckerFactory, generalSettings.SecChannel);
            // Both handlers are attached before any check can run, because checks only begin from
            // Start or ProcessEvent.
            _networkPortsAvailabilityChecker.PortChecked += OnPortChecked;
            _networkPortsAvailabilityChecker.AllPortsUnavailable += OnAllPortsUnavailable;

            const int pingDelayMs = 3000;
            _networkDiagnosticTool = new NetworkDiagnosticTool(pingerFactory, pingDelayMs);

            _descriptionsProvider = descriptionsProvider;
            _channelConnectionSettings = channelConnectionSettings;
            // The handler is attached before the first read, and it re-reads the whole list, so no
            // update is lost between these two lines.
            _descriptionsProvider.PortsDescriptionsChanged += OnPortsDescriptionsChanged;
            _portsDescriptions = _descriptionsProvider.GetPortsDescriptions(generalSettings.SecChannel, true);
            StatisticViewModel = new StatisticViewModel(_networkDiagnosticTool);
            // The log view model gets the same port checker instance and settings object that this
            // class holds.
            LogViewModel = new LogVisualizerViewModel(
                _networkPortsAvailabilityChecker,
                descriptionsProvider, 
                Strings.Configurator.LiveLogVisualizer.CameraConnectionLogDialogTitle, 
                channelConnectionSettings);
            // The status view model is built from the log view model's stream-type status, so
            // LogViewModel must be created before this line.
            var streamTypesConnectionStatusViewModel = LogViewModel.SimpleLogVisualizerViewModel.StreamTypesConnectionStatusViewModel;
            ConnectionStatusViewModel = new ConnectionStatusViewModel(streamTypesConnectionStatusViewModel);
            ConnectionStatusViewModel.OpenJournal += RaiseOpenTestingResults;
            ConnectionStatusViewModel.ConnectionStatusChanged += RaiseDeviceTestingResultChanged;
        }

        private void RaiseOpenTestingResults()
        {
            // The delegate is copied to a local first. A handler removed on another thread between
            // the null check and the call then cannot cause a NullReferenceException.
            var handler = OpenTestingResults;
            if (handler != null)
            {
                handler();
            }
        }

        private void RaiseDeviceTestingResultChanged(ErrorType type)
        {
            var handler = DeviceTestingResultChanged;
            if (handler != null)
            {
                handler(type);
            }
        }

        private void OnAllPortsUnavailable(object sender, EventArgs e)
        {
            ConnectionStatusViewModel.AllPortsUnavailable();
        }

        private void OnPortChecked(object sender, NetworkPortCheckedEventArgs e)
        {
            // Each checked port updates the warning. An unavailable port raises it and stops here;
            // an available port calls ClearIfAllPortsUnavailable instead.
            if (!e.IsPortAvailable)
            {
                // raise warning notification
                ConnectionStatusViewModel.UnavailablePortFound();
                return;
            }

            // clear notification
            ConnectionStatusViewModel.ClearIfAllPortsUnavailable();
        }

        public void Start()
        {
            // The flag is cleared first, so events that arrive while the background work starts
            // are already processed.
            _terminated = false;

            // Pinging depends on UsePing at the moment Start runs. The port check below runs
            // whether or not pinging is enabled.
            if (StatisticViewModel.UsePing)
            {
                Task.Run(() => _networkDiagnosticTool.StartAsync());
            }

            // The first port check runs on the thread pool, so Start returns without waiting for
            // it.
            Task.Run(()=> _networkPortsAvailabilityChecker.CheckNetworkPortsAvailibility(_portsDescriptions));
            ConnectionStatusViewModel.OnStartConnection();
        }

        public void Clear()
        {
            // Clear touches only the three view models. It does not change _terminated or the
            // running tools.
            StatisticViewModel.Clear();
            ConnectionStatusViewModel.Clear();
            LogViewModel.Clear();
        }

        public void Stop()
        {
            // The flag is set before the tool and log are stopped, so ProcessEvent calls that
            // arrive during the stop are dropped.
            _terminated = true;
            _networkDiagnosticTool.Stop();
            LogViewModel.Stop();
        }

        public void Dispose()
        {
            _networkPortsAvailabilityChecker.PortChecked -= OnPortChecked;
            _networkPortsAvailabilityChecker.AllPortsUnavailable -= OnAllPortsUnavailable;
            _descriptionsProvider.PortsDescriptionsChanged -= OnPortsDescriptionsChanged;
            _networkDiagnosticTool.Dispose();
            StatisticViewModel.Dispose();
            ConnectionStatusViewModel.Dispose();
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            // Events are dropped while stopped, including every event before the first Start.
            if (_terminated)
            {
                return;
            }

            // Every accepted event reaches all three view models before the port-check decision
            // below.
            StatisticViewModel.ProcessEvent(rawEvent);
            LogViewModel.ProcessEvent(rawEvent);
            ConnectionStatusViewModel.ProcessEvent(rawEvent);

            // Only bit 0 of StreamTypesMask triggers a new check. A mask of 3 gives 3 & 1 = 1 and
            // checks; a mask of 2 gives 0 and does nothing. This check runs on the caller's
            // thread, unlike the one in Start, and the return skips the second type test.
            var disconnectingEvent = rawEvent as DeviceDisconnectingEvent;
            if (disconnectingEvent != null && ((int)disconnectingEvent.StreamTypesMask & 1) != 0)
            {
                _networkPortsAvailabilityChecker.CheckNetworkPortsAvailibility(_portsDescriptions);
                return;
            }

            var connectionAttemptEvent = rawEvent as DeviceConnectionAttemptEvent;
            if (connectionAttemptEvent != null && ((int)connectionAttemptEvent.StreamTypesMask & 1) != 0)
            {
                _networkPortsAvailabilityChecker.CheckNetworkPortsAvailibility(_portsDescriptions);
            }
        }

        private void OnPortsDescriptionsChanged()
        {
            // This repeats the constructor's type check. A settings object that no longer holds
            // ChannelGeneralSettings throws from inside the provider's event.
            var generalSettings = _channelConnectionSettings.ChannelGeneralSettings as ChannelGeneralSettings;
            if (generalSettings == null)
            {
                throw new GardalorException("expected ChannelConnectionSettings");
            }

            // The field is replaced as a whole. A check already running keeps the enumerable it
            // was given.
            _portsDescriptions = _descriptionsProvider.GetPortsDescriptions(generalSettings.SecChannel, true);
        }
    }
}
