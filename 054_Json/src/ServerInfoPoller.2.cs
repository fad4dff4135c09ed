/// <summary>
/// Polls the first configured server's info endpoint on a timer and passes the parsed result, or
/// null when nothing was received, to the handler. The periodic runner calls CreateTask, which
/// starts a long-running task that runs PollServerInfo. PollServerInfo wraps FetchServerInfo so
/// that any exception is logged instead of faulting the task. A fetch stops early when monitoring
/// is disabled or no server is listed.
/// </summary>
internal class ServerInfoPoller
{
    private readonly MonitoringConfigSource _configSource;
    private readonly ServerInfoHandler _serverInfoHandler;
    private readonly PeriodicTaskRunner _taskRunner;
    private const string ServerInfoPath = "/serverinfo";
    private readonly int _intervalMs = 2000;

    public ServerInfoPoller(ServerInfoHandler b, MonitoringConfigSource d)
    {
        // Field initializers run before the constructor body, so _intervalMs is already 2000 here.
        _taskRunner = new PeriodicTaskRunner(CreateTask, _intervalMs);

        _configSource = d;
        _serverInfoHandler = b;
    }

    public void Start()
    {
        _taskRunner.Start();
    }

    private System.Threading.Tasks.Task CreateTask()
    {
        // LongRunning hints the scheduler to use a dedicated thread, since DownloadString blocks.
        var task = new System.Threading.Tasks.Task(PollServerInfo, System.Threading.Tasks.TaskCreationOptions.LongRunning);

        task.Start();

        return task;
    }

    public void FetchServerInfo()
    {
        var config = _configSource.GetConfig();

        if (!MonitoringConfigSource.MonitoringEnableOnServer(config))
            return;

        var secServer = System.Linq.Enumerable.FirstOrDefault(config.Servers);
        if (secServer == null)
            return;

        var url = UrlBuilder.BuildUrl(secServer.Port);
        using (var wc = new System.Net.WebClient())
        {
            var data = string.Empty;

            try
            {
                data = wc.DownloadString(url + ServerInfoPath);
            }
            catch (System.Net.WebException e)
            {
                ErrorLogger.Log(e, "Непредвиденная ошибка при получении данных о сервере.");
            }

            // A WebException leaves data empty, so a failed download reports null just like an
            // empty response.
            if (string.IsNullOrEmpty(data))
            {
                _serverInfoHandler.UpdateServerInfo(null);
            }
            else
            {
                var obj = JsonDeserializer.Deserialize<Gardalor.Monitoring.ServerMonitoringInfo>(data);

                _serverInfoHandler.UpdateServerInfo(obj);
            }
        }
    }

    private void PollServerInfo()
    {
        try
        {
            FetchServerInfo();
        }
        catch (System.Exception ex)
        {
            ErrorLogger.Log(ex, "Ошибка при получении информации с сервера.");
        }
    }
}
