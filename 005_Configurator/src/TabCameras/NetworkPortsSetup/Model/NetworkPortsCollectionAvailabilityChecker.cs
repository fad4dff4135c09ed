/*
 * Checks a set of network ports for one channel in parallel, and reports each result as well as
 * the case where none is reachable. For every description, a thread-pool task asks a checker from
 * the factory, records the answer in a shared map under a lock and raises PortChecked. The caller
 * blocks until all tasks finish or the timeout passes, then raises AllPortsUnavailable if every
 * entry in the map is false. The map lives as long as this object, so ports from earlier calls
 * also take part in that final test.
 */
namespace Configurator.TabCameras.NetworkPortsSetup.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Gardalor.Config;

    internal class NetworkPortsCollectionAvailabilityChecker
    {
        /// <summary>
        /// Milliseconds, as passed to Task.WaitAll: the whole batch is waited on for at most 4
        /// seconds, not 4 seconds per port.
        /// </summary>
        private const int PortCheckingTaskTimeout = 4000;

        private readonly INetworkPortAvailabilityCheckerFactory _portAvailabilityCheckerFactory;
        private readonly SecChannel _secChannel;

        /// <summary>
        /// Maps each port description to its last known availability. The map is shared between the
        /// calling thread and the checking tasks, so every access takes _mapLock.
        /// </summary>
        private readonly Dictionary<NetworkPortDescription, bool> _portsDescriptionsToAvailabilityMap =
            new Dictionary<NetworkPortDescription, bool>();

        private readonly object _mapLock = new object();

        public NetworkPortsCollectionAvailabilityChecker(
            INetworkPortAvailabilityCheckerFactory portAvailabilityCheckerFactory,
            SecChannel secChannel)
        {
            _portAvailabilityCheckerFactory = portAvailabilityCheckerFactory;
            _secChannel = secChannel;
        }

        public event EventHandler<NetworkPortCheckedEventArgs> PortChecked;

        public event EventHandler AllPortsUnavailable;

        public void CheckNetworkPortsAvailibility(IEnumerable<NetworkPortDescription> portsDescriptions)
        {
            // A null collection returns before any event is raised.
            if (portsDescriptions == default(IEnumerable<NetworkPortDescription>))
            {
                return;
            }

            var portCheckingTasks = new List<Task>();
            // One checker serves every task of this call, so its CheckNetworkPortAvailibilityAsync
            // is entered concurrently.
            var portsChecker = _portAvailabilityCheckerFactory.Create(_secChannel);
            foreach (var portDescription in portsDescriptions)
            {
                lock (_mapLock)
                {
                    // A new port starts as available, so a check still unfinished at the timeout
                    // keeps the all-unavailable test false. A port seen before keeps its last
                    // result until its new check ends.
                    if (!_portsDescriptionsToAvailabilityMap.ContainsKey(portDescription))
                    {
                        _portsDescriptionsToAvailabilityMap[portDescription] = true;
                    }
                }

                var portCheckingTask = Task.Run(
                    async () =>
                        {
                            var isPortAvailable =
                                await portsChecker.CheckNetworkPortAvailibilityAsync(portDescription);
                            // Runs on a thread-pool thread, so PortChecked handlers do not run on
                            // the caller's thread, and they may fire after this method has
                            // returned if the timeout was hit.
                            RaisePortCheckedEvent(portDescription, isPortAvailable);
                        });
                portCheckingTasks.Add(portCheckingTask);
            }

            // On timeout WaitAll returns false instead of throwing, and the unfinished tasks keep
            // running. If all tasks end in time and one of them faulted, WaitAll throws
            // AggregateException.
            Task.WaitAll(portCheckingTasks.ToArray(), PortCheckingTaskTimeout);

            // Example: ports A and B, with A checked false and B still pending at the timeout; B
            // stays true, so no event is raised. For an empty input on a fresh object the map is
            // empty, All returns true and the event is raised.
            if (IsAllPortsUnavailable())
            {
                AllPortsUnavailable?.Invoke(this, default(System.EventArgs));
            }
        }

        private void RaisePortCheckedEvent(NetworkPortDescription portDescription, bool isAvailable)
        {
            var eventArgs = new NetworkPortCheckedEventArgs
            {
                IsPortAvailable = isAvailable,
                PortDescription = portDescription
            };
            lock (_mapLock)
            {
                // Overwrites the starting true. The lock is released before the event is raised,
                // so a slow handler cannot hold up other tasks' updates.
                _portsDescriptionsToAvailabilityMap[portDescription] = isAvailable;
            }

            PortChecked?.Invoke(this, eventArgs);
        }

        private bool IsAllPortsUnavailable()
        {
            lock (_mapLock)
            {
                // All over an empty collection returns true, so an empty map counts as every port
                // being unavailable.
                return this._portsDescriptionsToAvailabilityMap.Values.All(isPortAvailable => !isPortAvailable);
            }
        }
    }
}
