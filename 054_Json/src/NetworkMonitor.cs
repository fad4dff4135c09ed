/*
 * Samples process memory and network adapter traffic on two timers and pushes the result to an
 * IMonitoringSink. Every 60 seconds SetAdapterList rebuilds the paired per-instance counter lists
 * from the Network Interface category and the _adapters map. On the shorter _updateInterval timer,
 * UpdateComputerInfo reads the sampler and lets SetNetworkList turn those counters into
 * per-adapter figures. It then sends a copy of _computerInfo to the sink. Both paths share the
 * counter lists, _adapters and _computerInfo under one lock on _trafficCounters, and both return
 * early while MonitoringPolicy reports monitoring disabled. Until the adapter list first runs, the
 * counter lists are empty and no adapters are reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Gardalor;
using ZalmeFen.Json;

class NetworkMonitor
{
    /// <summary>
    /// Fallback for the raw bandwidth reading when neither the counter nor the interface gives a
    /// positive value; after scaling by SetNetworkList, 8e8 becomes 762.94.
    /// </summary>
    private const float DefaultBandwidth = 8e8f;

    private readonly IMonitoringSink _sink;
    readonly PeriodicTask _computerInfoUpdater;
    readonly PeriodicTask _adapterListUpdater;
    readonly MonitoringPolicy _policy;
    readonly SystemSampler _sampler;
    readonly ComputerInfo _computerInfo = new ComputerInfo();
    /// <summary>
    /// Passed to the same PeriodicTask argument that the adapter timer fills with 60 seconds
    /// expressed in milliseconds.
    /// </summary>
    readonly int _updateInterval = 300;
    readonly List<PerformanceCounter> _trafficCounters = new List<PerformanceCounter>();
    readonly List<PerformanceCounter> _bandwidthCounters = new List<PerformanceCounter>();
    /// <summary>
    /// Stats keyed by counter instance name; rebuilt by SetAdapterList and overwritten with scaled
    /// values by SetNetworkList.
    /// </summary>
    readonly Dictionary<string, AdapterStats> _adapters = new Dictionary<string, AdapterStats>();

    public NetworkMonitor(IMonitoringSink sink, IServiceContainer services,
        MonitoringPolicy policy)
    {
        _sampler = services.GetMonitoringServices().GetSystemSampler();
        _computerInfoUpdater = new PeriodicTask(GetNetworkInfo, _updateInterval);
        _adapterListUpdater =
            new PeriodicTask(SendServerInformation, (int)TimeSpan.FromSeconds(60).TotalMilliseconds);

        _sink = sink;
        _policy = policy;
    }

    public void Start()
    {
        _computerInfoUpdater.Start();
        _adapterListUpdater.Start();
    }

    private Task GetNetworkInfo()
    {
        // The wrapped action logs its own exceptions, so the returned task completes normally when
        // the work fails.
        return Task.Run(OnGetNetInfoAction);
    }

    private Task SendServerInformation()
    {
        return Task.Run(OnSendServerInfoAction);
    }

    private void SetAdapterList()
    {
        //Если отключено монитиринг, то не собираем список адаптеров
        if (!MonitoringPolicy.MonitoringEnableOnServer(_policy.GetConfig()))
            return;

        // This one lock guards all shared collections; SetNetworkList and UpdateComputerInfo take
        // it too.
        lock (_trafficCounters)
        {
            _bandwidthCounters.Clear();
            _trafficCounters.Clear();

            // Copy of the previous stats, so adapters that survive the rebuild keep their last
            // values instead of dropping back to the default.
            var bandwidth =
                _adapters.ToDictionary(d => d.Key, d => d.Value);
            _adapters.Clear();

            var netInterfaceCategory = new PerformanceCounterCategory("Network Interface");
            foreach (var instanceName in netInterfaceCategory.GetInstanceNames())
            {
                if (instanceName == null)
                {
                    continue;
                }

                if (instanceName.ToLowerInvariant() == "lo") //Ignore loopback
                    continue;

                var megabitCounter = new PerformanceCounter
                {
                    CategoryName = "Network Interface",
                    CounterName = "Current Bandwidth",
                    InstanceName = instanceName
                };

                _bandwidthCounters.Add(megabitCounter);

                var pcPerf = new PerformanceCounter
                {
                    CategoryName = "Network Interface",
                    CounterName = "Bytes Total/sec",
                    InstanceName = instanceName
                };
                _trafficCounters.Add(pcPerf);


                // A Down interface still gets both counters but no _adapters entry. An instance
                // with no matching interface counts as up, because a null status is not Down.
                var networks = NetworkInterface.GetAllNetworkInterfaces();
                var net = FindInterface(instanceName, networks);
                if (net?.OperationalStatus == OperationalStatus.Down)
                    continue;

                // New instances start at the unscaled DefaultBandwidth and zero traffic until
                // SetNetworkList replaces them.
                if (!bandwidth.TryGetValue(instanceName, out _))
                {
                    var adapter = new AdapterStats(DefaultBandwidth, 0);
                    _adapters.Add(instanceName, adapter);
                }
                else
                    _adapters.Add(instanceName, bandwidth[instanceName]);
            }
        }
    }

    private void UpdateComputerInfo()
    {
        //Если отключено монитиринг, то не обновляем информацию о компьютере
        if (!MonitoringPolicy.MonitoringEnableOnServer(_policy.GetConfig()))
            return;

        SystemSnapshot info = _sampler.GetProcessInfo();

        _computerInfo.Cpu = info.Cpu;
        
        // Difference of the two process counters, reported as RamMb; for example, PrivateByte
        // 2,147,483,648 gives TotalRamMb 2048.
        long mFreeRam = info.PrivateByte - info.WorkingSet64;

        _computerInfo.RamMb = mFreeRam / 1024.0 / 1024.0; //в мегабайтах
        _computerInfo.TotalRamMb = info.PrivateByte / 1024.0 / 1024.0; //в мегабайтах

        // A failure here is logged, so CPU and memory are still sent with whatever adapter list
        // _computerInfo already holds.
        try
        {
            SetNetworkList();
        }
        catch (Exception e)
        {
            ErrorLogger.Log(e, "Ошибка SetNetworkList.");
        }

        lock (_trafficCounters)
        {
            // The sink gets a fresh ComputerInfo with its own adapter list, built under the lock
            // so it never mixes two SetNetworkList passes.
            var computerInfo = new ComputerInfo
            {
                TotalRamMb = _computerInfo.TotalRamMb,
                Adapters = _computerInfo.Adapters.ToList(),
                RamMb = _computerInfo.RamMb,
                Cpu = _computerInfo.Cpu
            };

            _sink.UpdateComputerInfo(computerInfo);
        }
    }

    private void SetNetworkList()
    {
        lock (_trafficCounters)
        {
            // Pairs each traffic counter with the bandwidth counter of the same instance name;
            // SetAdapterList fills both lists in step.
            foreach (var net in _trafficCounters)
            {
                foreach (var bandwidthPc in _bandwidthCounters)
                {
                    if (net.InstanceName == bandwidthPc.InstanceName)
                    {
                        var networks = NetworkInterface.GetAllNetworkInterfaces();
                        // Raw Current Bandwidth reading; zero or less triggers the fallback below.
                        var max = bandwidthPc.NextValue();
                        if (max <= 0)
                            try
                            {
                                // Uses the Speed times 8 of the interface whose Id equals the
                                // instance name, ignoring case. Without a match or a positive
                                // result it uses DefaultBandwidth. If this throws, max keeps the
                                // non-positive reading.
                                foreach (var network in networks)
                                {
                                    if (network.Id == null || bandwidthPc.InstanceName == null)
                                        continue;

                                    if (network.Id.ToUpperInvariant() != bandwidthPc.InstanceName.ToUpperInvariant())
                                        continue;
                                    
                                    max = network.Speed * 8;
                                    break;
                                }

                                if (max <= 0)
                                    max = DefaultBandwidth;
                            }
                            catch (Exception e)
                            {
                                ErrorLogger.Log(e, "Ошибка при обновлении NetworkList.");
                            }

                        // A Down interface keeps its old _adapters entry, and its traffic counter
                        // is not read this pass.
                        var adapter = FindInterface(net.InstanceName, networks);
                        if (adapter?.OperationalStatus == OperationalStatus.Down)
                            continue;
                        
                        // Bytes per second truncated to a whole number, times 8, divided by
                        // 1,048,576 and rounded to two places; for example, 1,310,720 bytes/s
                        // gives 10.0.
                        var curBits = Math.Round(Convert.ToDouble((long)net.NextValue()) * 8 / 1024.0 / 1024.0, 2);
                        var maxBits = Math.Round(max / 1024.0 / 1024.0, 2);

                        // The indexer adds or replaces, so an instance skipped as Down by
                        // SetAdapterList reappears here once it is up.
                        _adapters[net.InstanceName] = new AdapterStats(maxBits, curBits);
                    }
                }
            }

            // Rebuilt from every _adapters entry, including those whose counters were skipped this
            // pass.
            _computerInfo.Adapters = new List<NetworkAdapterInfo>();

            foreach (var networkAdapter in _adapters)
            {
                var adapterInfo = new NetworkAdapterInfo(networkAdapter.Key, networkAdapter.Value.Max,
                    networkAdapter.Value.Current);

                _computerInfo.Adapters.Add(adapterInfo);
            }
        }
    }

    /// <summary>
    /// Case-insensitive substring match of name against each interface's Description or Name.
    /// Returns the first hit, or null when nothing matches or networks is null.
    /// </summary>
    private NetworkInterface FindInterface(string name, IEnumerable<NetworkInterface> networks)
    {
        if (networks == null)
            return null;
        var nameLower = name.ToLowerInvariant();

        return networks.FirstOrDefault(m =>
            m.Description.ToLowerInvariant().Contains(nameLower) || m.Name.ToLowerInvariant().Contains(nameLower));
    }

    /// <summary>
    /// Catches every exception, so a failure becomes a log entry rather than a faulted task.
    /// </summary>
    private void OnGetNetInfoAction()
    {
        try
        {
            UpdateComputerInfo();
        }
        catch (Exception e)
        {
            ErrorLogger.Log(e, "Непредвиденная ошибка при обновлении информации о компьютере.");
        }
    }

    private void OnSendServerInfoAction()
    {
        try
        {
            SetAdapterList();
        }
        catch (Exception e)
        {
            ErrorLogger.Log(e, "Непредвиденная ошибка при обновлении списка сетевых адаптеров.");
        }
    }
}
