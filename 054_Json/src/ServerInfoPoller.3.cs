/*
 * Polls a local server's info endpoint on a fixed period and forwards the result to a monitoring
 * receiver. Start launches a PeriodicRunner that calls CreateTask, whose task runs ProcessTask and
 * then FetchServerInfo. FetchServerInfo checks the config, downloads "/serverinfo" from the first
 * configured server's local port, and passes either the deserialized info or null to the receiver.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Gardalor.Config;
using Gardalor.Monitoring;
using Newtonsoft.Json;

/// <summary>Класс мониторинга сервера.</summary>
class ServerInfoPoller
{
    /// <summary>Конфигурация программы.</summary>
    private readonly ConfigProvider _configProvider;
    /// <summary>Класс-шлюз, для взаимодействия с сервером.</summary>
    private readonly IMonitoringReceiver _receiver;
    /// <summary>Длительность периода задержки задачи мониторинга.</summary>
    private readonly Int32 _delay = 2000;
    /// <summary>Системная задача обработки.</summary>
    private readonly PeriodicRunner _runner;
    /// <summary>Относительный путь запроса.</summary>
    private const String ServerInfoPath = "/serverinfo";

    /// <summary>Конструктор.</summary>
    /// <param name="receiver">Класс-шлюз, для взаимодействия с сервером.</param>
    /// <param name="configProvider">Конфигурация программы.</param>
    public ServerInfoPoller(IMonitoringReceiver receiver, ConfigProvider configProvider)
    {
        // _delay is set by its field initializer before this body runs, so the runner receives
        // 2000.
        _runner = new PeriodicRunner(
            function: CreateTask,
            length: _delay
            );
        _configProvider = configProvider;
        _receiver = receiver;
    }

    /// <summary>Запустить системную задачу.</summary>
    public void Start()
    {
        _runner.Start();
    }

    /// <summary>Создание задачи.</summary>
    /// <returns>Задача.</returns>
    private Task CreateTask()
    {
        // The task is started before it is returned, so the runner always gets a task that is
        // already running.
        var task = new Task(ProcessTask, TaskCreationOptions.LongRunning);
        task.Start();
        return task;
    }

    /// <summary>Произвести мониторинг системы.</summary>
    public void FetchServerInfo()
    {
        CommonConfig config = _configProvider.GetConfig();
        if (!ConfigProvider.MonitoringEnableOnServer(config))
        {
            return;
        }
        // Only the first configured server is polled. With no servers, nothing is sent.
        SecServer server = config.Servers.FirstOrDefault();
        if (server == null)
        {
            return;
        }
        var baseUrl = UrlHelper.GetLocalUrl(port: server.Port);
        using (var client = new WebClient())
        {
            // The empty default means a caught WebException falls through to the null branch
            // below.
            string response = String.Empty;
            try
            {
                response = client.DownloadString(baseUrl + ServerInfoPath);
            }
            catch (WebException ex)
            {
                ErrorLogger.LogError(
                    ex,
                    "Непредвиденная ошибка при получении данных" +
                        " о сервере.");
            }
            // A failed download and an empty body both send null, so the receiver is told that no
            // data arrived instead of hearing nothing.
            if (String.IsNullOrEmpty(response))
            {
                _receiver.SendServerInfo(null);
                return;
            }
            // Deserialization errors are not caught here and propagate to ProcessTask.
            var info = JsonHelper
                .Deserialize<ServerMonitoringInfo>(response);
            _receiver.SendServerInfo(info);
        }
    }

    /// <summary>Обработка задачи.</summary>
    private void ProcessTask()
    {
        try
        {
            FetchServerInfo();
        }
        catch (Exception ex)
        {
            // Exceptions from FetchServerInfo are logged here, so they do not escape the task.
            ErrorLogger.LogError(
                ex,
                "Ошибка при получении информации с сервера.");
        }
    }
}
