/*
 * Polls the first configured server's /serverinfo endpoint on a PeriodicTask and forwards the
 * deserialized ServerMonitoringInfo to an IMonitoringSink. Each tick starts a LongRunning task
 * that runs OnGetServerInfoAction through a wrapper that logs any exception. A failed or empty
 * download sends null to the sink instead of skipping the update. Nothing is fetched while
 * MonitoringPolicy reports monitoring disabled.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ZalmeFen.Json;

class ServerInfoPoller
{
    private readonly MonitoringPolicy _policy;
    private readonly IMonitoringSink _sink;
    readonly PeriodicTask _updater;
    private const string ServerInfoPath = "/serverinfo";

    //default 2 seconds
    readonly int _updateInterval = 2000;

    public ServerInfoPoller(IMonitoringSink sink, MonitoringPolicy policy)
    {
        _updater =
            new PeriodicTask(OnReceiveServerInformation, _updateInterval);

        _policy = policy;
        _sink = sink;
    }

    public void Start()
    {
        _updater.Start();
    }

    private Task OnReceiveServerInformation()
    {
        // LongRunning hints the scheduler to give the blocking download its own thread; the task
        // is started here and returned to the timer.
        var task = new Task(OnReceiveServerInfoAction, TaskCreationOptions.LongRunning);
        task.Start();
        return task;
    }

    public void OnGetServerInfoAction()
    {
        var config = _policy.GetConfig();
        if (!MonitoringPolicy.MonitoringEnableOnServer(config))
            return;

        // First() throws on an empty server list, and that exception reaches the logging wrapper.
        var server = config.Servers.First();
        if (server == null)
            return;

        var address = ServerUrls.Prefix(server.Port);

        using (var app = new WebClient())
        {
            string json = string.Empty;

            // Only WebException is handled here, leaving json empty, which leads to the null
            // update below. A deserialization error propagates to OnReceiveServerInfoAction
            // instead.
            try
            {
                json = app.DownloadString(address + ServerInfoPath);
            }
            catch (WebException e)
            {
                ErrorLogger.Log(e, "Непредвиденная ошибка при получении данных о сервере.");
            }

            if (string.IsNullOrEmpty(json))
            {
                _sink.UpdateServerInfo(null);
                return;
            }

            var response = JsonSerializer.Deserialize<Gardalor.Monitoring.ServerMonitoringInfo>(json);

            _sink.UpdateServerInfo(response);
        }
    }

    private void OnReceiveServerInfoAction()
    {
        try
        {
            OnGetServerInfoAction();
        }
        catch (Exception e)
        {
            ErrorLogger.Log(e, "Ошибка при получении информации с сервера.");
        }
    }
}
