/*
 * Polls server state and hands the result to a StatusAlarm, which beeps. Update is meant to be
 * called repeatedly; it does nothing unless the marker file existed when the monitor was built,
 * and otherwise queries status at most once per delay period. The status is chosen in order:
 * shutdown first, then an error from validating the server info that WatchDogServer reports,
 * otherwise enabled.
 */
using System;
using System.IO;

class ServerStatusMonitor
{
    private readonly WatchDogServer _watchDogServer;
    private readonly bool _fileExists;
    private DateTime _lastStatusChangeTime;
    private readonly StatusAlarm _statusAlarm = new StatusAlarm();

    private readonly TimeSpan _statusResetDelay = new TimeSpan(0, 1, 0);
   
    public ServerStatusMonitor(WatchDogServer watchDogServer)
    {
        if(watchDogServer == null)
            throw new ArgumentNullException("watchDogServer");
        _watchDogServer = watchDogServer;
        // MinValue makes the first Update query the status at once.
        _lastStatusChangeTime = DateTime.MinValue;
        _fileExists = File.Exists(@"D:\MyProjects\CallevelServer\WatchDogServer.txt");
    }

    public void Update()
    {
       
        if (!_fileExists)
            return;

        var curTime = DateTime.Now;
        // Example: a query at 10:00:00 means the next one runs on the first Update at or after
        // 10:01:00.
        if (_lastStatusChangeTime + _statusResetDelay <= curTime) // пора запросить статус. 
        {
            StatusAlarm.ServerStatus status = GetServerStatus();
            _statusAlarm.SetStatus(status);

            _lastStatusChangeTime = curTime;
        }
    }

    private StatusAlarm.ServerStatus GetServerStatus()
    {
        StatusAlarm.ServerStatus result;
        if (IsShutdownStarted())
            result = StatusAlarm.ServerStatus.ShutdownStarted;
        else if (ServerInfoValidator.IsError(_watchDogServer.GetEnteredServerInfo()))
            result = StatusAlarm.ServerStatus.Error;
        else // Включено
            result = StatusAlarm.ServerStatus.Enabled;

        return result;
    }

    private bool IsShutdownStarted()
    {
        return false;
    }
}
