using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

/// <summary>
/// Отвечает за выполнение периодических действий на стороне сервера визуализации.
/// </summary>
class VisualGorizontMonitoringGetServerInfoRepeater
{
    /// <summary>
    /// Содержит логику проверки необходимости получения информации с сервера.
    /// </summary>
    readonly VisualGorizontMonitoringCheckEnableMonitoring _visualGorizontMonitoringCheckEnableMonitoring;

    /// <summary>
    /// Содержит логику сохранения и обновления информации.
    /// </summary>
    readonly VisualGorizontMonitoringGetServerInfo _visualGorizontMonitoringGetServerInfo;

    /// <summary>
    /// Содержит логику управления выполнением задач.
    /// </summary>
    readonly TaskRepeater _taskRepeater;

    /// <summary>
    /// Содержит url-адрес, по которому выполняется попытка получения информации с сервера.
    /// </summary>
    private const string _webInfoUri = "/serverinfo";

    /// <summary>
    /// Содержит время ожидания между совершением попыток получения информации с сервера.
    /// </summary>
    readonly int _delayBetweenTry = 2000;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="visualGorizontMonitoringGetServerInfo"> Класс, содержащий логику работы с получением и обработкой информацией с сервера. </param>
    /// <param name="visualGorizontMonitoringCheckEnableMonitoring"> Содержит логику проверки состояния сервера. </param>
    public VisualGorizontMonitoringGetServerInfoRepeater(VisualGorizontMonitoringGetServerInfo visualGorizontMonitoringGetServerInfo,
                                                         VisualGorizontMonitoringCheckEnableMonitoring visualGorizontMonitoringCheckEnableMonitoring)
    {
        // RunTask is passed as a delegate before the fields below are assigned; this is fine as
        // long as TaskRepeater does not invoke it until Start is called.
        _taskRepeater = new TaskRepeater(RunTask, _delayBetweenTry);
        _visualGorizontMonitoringCheckEnableMonitoring = visualGorizontMonitoringCheckEnableMonitoring;
        _visualGorizontMonitoringGetServerInfo = visualGorizontMonitoringGetServerInfo;
    }

    /// <summary>
    /// Запускает выполнение периодических попыток по получению информации с сервера.
    /// </summary>
    public void Start()
    {
        _taskRepeater.Start();
    }

    /// <summary>
    /// Создает задачу на выполнение логики получения информации с сервера.
    /// </summary>
    Task
        RunTask()
    {
        // LongRunning asks the scheduler for a dedicated thread, since DownloadString blocks for
        // the whole request.
        var task = new Task(Job, TaskCreationOptions.LongRunning);
        task.Start();
        return task;
    }
    /// <summary>
    /// Получает данные и обрабатывает информацию с сервера.
    /// </summary>
    public void 
        ReceiveAndProcessServerMonitoringInfo()
    {
        var config = _visualGorizontMonitoringCheckEnableMonitoring.GetConfig();
        if (!VisualGorizontMonitoringCheckEnableMonitoring.MonitoringEnableOnServer(config))
        {
            return;
        }
        // First() throws on an empty Servers list rather than returning null; that exception
        // propagates to Job, which logs it. The null check below only covers a null element.
        var server = config.Servers.First();
        if (server == null)
        {
            return;
        }
        string serverUri = ServerAddressHelper.GetServerHttpUri(server.Port);
        using (var wc = new WebClient())
        {
            string result = string.Empty;
            try
            {
                result = wc.DownloadString(serverUri + _webInfoUri);
            }
            catch (WebException ex)
            {
                VisualGorizontMonitoringLog.LogException(ex, "Непредвиденная ошибка при получении данных о сервере.");
            }
            // Result stays empty both when the request failed and when the server answered with an
            // empty body; either way null is saved so stale info is replaced.
            if (string.IsNullOrEmpty(result))
            {
                _visualGorizontMonitoringGetServerInfo.SaveInfo(null);
                return;
            }
            var serverInfo = JsonHelper.Deserialize<Gardalor.Monitoring.ServerMonitoringInfo>(result);
            _visualGorizontMonitoringGetServerInfo.SaveInfo(serverInfo);
        }
    }

    /// <summary>
    /// Содержит метод, в котором выполняется получение информации с сервера.
    /// </summary>
    void 
        Job()
    {
        try
        {
            ReceiveAndProcessServerMonitoringInfo();
        }
        catch (System.Exception ex)
        {
            // Job catches every exception so a failure in one round (config, First,
            // deserialization, SaveInfo) is logged and does not fault the task handed to
            // TaskRepeater.
            VisualGorizontMonitoringLog.LogException(ex, "Ошибка при получении информации с сервера.");
        }
    }
}
