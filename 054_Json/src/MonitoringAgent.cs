using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Gardalor.Config;
using Newtonsoft.Json;
using ZalmeFen.Json;

// The monitoring agent's small host pieces that ServerInfoPoller and NetworkMonitor use, missing from the
// repository and written from those two callers.

/// <summary>Receives what the agent samples: the server's state (null when no answer came) and the computer's load.</summary>
interface IMonitoringSink
{
    void UpdateServerInfo(Gardalor.Monitoring.ServerMonitoringInfo serverInfo);

    void UpdateComputerInfo(ComputerInfo computerInfo);
}

/// <summary>Gives the agent the current configuration and tells whether monitoring is on.</summary>
class MonitoringPolicy
{
    private readonly Func<CommonConfig> _configSource;

    public MonitoringPolicy(Func<CommonConfig> configSource)
    {
        _configSource = configSource;
    }

    public CommonConfig GetConfig()
    {
        return _configSource();
    }

    public static bool MonitoringEnableOnServer(CommonConfig config)
    {
        return config != null && config.MonitoringInfo != null && config.MonitoringInfo.MonitoringIsEnabled;
    }
}

/// <summary>Runs an action again and again, waiting the interval after each run has finished.</summary>
class PeriodicTask
{
    private readonly Func<Task> _action;
    private readonly int _intervalMs;

    public PeriodicTask(Func<Task> action, int intervalMs)
    {
        _action = action;
        _intervalMs = intervalMs;
    }

    public void Start()
    {
        Task.Run(async () =>
        {
            while (true)
            {
                try
                {
                    await _action();
                }
                catch (Exception e)
                {
                    ErrorLogger.Log(e, "Periodic task failed");
                }
                await Task.Delay(_intervalMs);
            }
        });
    }
}

static class ErrorLogger
{
    public static void Log(Exception e, string message)
    {
        Logger.LogException(e, message);
    }
}

/// <summary>Addresses of the server on this machine.</summary>
static class ServerUrls
{
    public static string Prefix(int port)
    {
        return "http://localhost:" + port;
    }
}

static class JsonSerializer
{
    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}

/// <summary>The services of the agent's host.</summary>
interface IServiceContainer
{
    MonitoringServices GetMonitoringServices();
}

/// <summary>The host's services: one set of monitoring services.</summary>
class ServiceContainer : IServiceContainer
{
    private readonly MonitoringServices _monitoringServices = new MonitoringServices();

    public MonitoringServices GetMonitoringServices()
    {
        return _monitoringServices;
    }
}

class MonitoringServices
{
    private readonly SystemSampler _sampler = new SystemSampler();

    public SystemSampler GetSystemSampler()
    {
        return _sampler;
    }
}

/// <summary>Samples this process: its CPU use since the previous sample and its memory.</summary>
class SystemSampler
{
    private readonly object _sync = new object();
    private TimeSpan _lastCpuTime;
    private DateTime _lastSample;

    public SystemSnapshot GetProcessInfo()
    {
        using (var process = Process.GetCurrentProcess())
        {
            var cpuTime = process.TotalProcessorTime;
            var now = DateTime.UtcNow;
            double cpu = 0;
            lock (_sync)
            {
                var wallMs = (now - _lastSample).TotalMilliseconds * Environment.ProcessorCount;
                if (_lastSample != default(DateTime) && wallMs > 0)
                    cpu = Math.Min(100, (cpuTime - _lastCpuTime).TotalMilliseconds * 100 / wallMs);
                _lastSample = now;
                _lastCpuTime = cpuTime;
            }
            return new SystemSnapshot(cpu, process.PrivateMemorySize64, process.WorkingSet64);
        }
    }
}

/// <summary>CPU in percent of the machine, memory in bytes.</summary>
class SystemSnapshot
{
    public SystemSnapshot(double cpu, long privateByte, long workingSet64)
    {
        Cpu = cpu;
        PrivateByte = privateByte;
        WorkingSet64 = workingSet64;
    }

    public double Cpu { get; private set; }

    public long PrivateByte { get; private set; }

    public long WorkingSet64 { get; private set; }
}

/// <summary>An adapter's link speed and traffic, in Mbit/s.</summary>
class AdapterStats
{
    public AdapterStats(double max, double current)
    {
        Max = max;
        Current = current;
    }

    public double Max { get; private set; }

    public double Current { get; private set; }
}
