/*
 * Fetches server information from the local server's /serverinfo endpoint and stores the
 * deserialized result in the monitoring sink. The constructor gives StartTask and a 2000 interval
 * to a PeriodicTaskRunner. Each StartTask call starts a long-running task that runs
 * DownloadServerMonitoringInfo inside a catch-all wrapper. An empty response or a WebException
 * sets the sink's server info to null.
 */
using Gardalor.Monitoring;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Gardalor.Config;

internal class ServerInfoMonitor
{
    private readonly ConfigSource _configDelegate;
    private readonly MonitoringSink _monitoringDelegate;
    private readonly PeriodicTaskRunner _taskTimer;
    private const string ServerInfoPath = "/serverinfo";
    private readonly int _interval = 2000;

    public ServerInfoMonitor(MonitoringSink monitoringSink, ConfigSource configSource)
    {
        _taskTimer = new PeriodicTaskRunner(StartTask, _interval);
        _configDelegate = configSource;
        _monitoringDelegate = monitoringSink;
    }

    public void Start()
    {
        _taskTimer.Start();
    }

    private Task StartTask()
    {
        var task = new Task(DownloadInternal, TaskCreationOptions.LongRunning);
        task.Start();
        return task;
    }

    public void DownloadServerMonitoringInfo()
    {
        var config = _configDelegate.GetConfig();

        if (!ConfigSource.MonitoringEnableOnServer(config))
            return;

        // First throws on an empty Servers list, and DownloadInternal logs that exception; the
        // null check only covers a null first element.
        var server = config.Servers.First();
        if (server == null)
            return;

        var serverWebUrl = UrlBuilder.BuildServerUrl(server.Port);

        using (var webClient = new WebClient())
        {
            var json = string.Empty;

            // Only WebException is caught here; other errors go up to DownloadInternal.
            try
            {
                json = webClient.DownloadString(serverWebUrl + ServerInfoPath);
            }
            catch (WebException ex)
            {
                Logger.Error(ex, "Непредвиденная ошибка при получении данных о сервере.");
            }

            // json is still empty after a WebException, so the sink gets null.
            if (string.IsNullOrEmpty(json))
            {
                _monitoringDelegate.SetServerInfo(null);
            }
            else
            {
                // Десереализуются не информация по оборудованию,, а информация о сервере.
                var monitoringInfo = JsonHelper.DeserializeJson<ServerMonitoringInfo>(json);

                _monitoringDelegate.SetServerInfo(monitoringInfo);
            }
        }
    }

    private void DownloadInternal()
    {
        try
        {
            // Logging here stops failures from config, deserialization or the sink from escaping
            // the background task.
            DownloadServerMonitoringInfo();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Ошибка при получении информации с сервера.");
        }
    }
}
