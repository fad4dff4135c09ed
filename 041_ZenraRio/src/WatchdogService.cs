/*
 * Runs a serial-port watchdog session from the server settings and keeps it alive until it is
 * stopped. StartAsync builds a WatchdogClient and subscribes to its commands. It queries the reset
 * status and raises a reset event when that returns true, then starts a background loop that sends
 * the interval byte every 15 s. m_transport and the one cancellation token source are shared by
 * the start, stop, send loop and command paths. StopSessionAsync cancels the loop before stopping
 * the client. A change to the configuration file, or an Alive command from the board, stops the
 * session.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer.Watchdog;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util.TaskUtility;
using GardalorServer.Watchdog;

internal class WatchdogService : IDisposable, IService, ChannelRegistry, IWatchdogService
{
    /// <summary>
    /// The gap after each send in SendCommandTask, so a send goes out roughly every 15 s plus the
    /// time the send itself takes.
    /// </summary>
    private const int SendCommandIntervalMillis = 15000;
    
    private const string CommandFileName = "disableWatchdog";

    /// <summary>
    /// Full path of the disable-command file in the executing directory; StartAsync removes any
    /// leftover copy.
    /// </summary>
    private readonly string m_watchdogDisableCommandPath;
    
    private readonly IMcLogger m_logger = ErrorLog.GetLogger(nameof(WatchdogService));
    private readonly ISingleServerConfigReader m_serverConfigReader;
    
    /// <summary>
    /// Taken only in the command handler, so command events arriving together are logged and
    /// distributed one at a time.
    /// </summary>
    private readonly object m_transportLocker = new object();

    /// <summary>
    /// Created once and never replaced; StopSessionAsync cancels it, which ends both the
    /// reset-status query and the send loop.
    /// </summary>
    private readonly CancellationTokenSource m_cancellationTokenSource = new CancellationTokenSource();

    private readonly FileWatcher m_configurationWatcher;
    
    private WatchdogClient m_transport;

    private Task m_sendingTask;

    public WatchdogService(ISingleServerConfigReader serverConfigReader)
    {
        m_serverConfigReader = serverConfigReader;

        var dir = AppPaths.GetExecutingDirectory();
        
        m_watchdogDisableCommandPath = System.IO.Path.Combine(dir, CommandFileName);

        // The watcher is started only at the end of a successful StartAsync, so configuration
        // changes are ignored while the watchdog is disabled.
        m_configurationWatcher = new FileWatcher(dir, WatchdogConfiguration.FileName);
        
        m_configurationWatcher.Changed += ConfigurationFileChangedHandle;
    }

    public IWatchdogSession GetOrCreateSession(string portName)
    {
        // Reuses the running client only when the port name matches its endpoint. Otherwise a new
        // default client is returned but not stored in m_transport, so it has no command handler
        // and no send loop.
        if (m_transport != null && portName == m_transport.GetEndpoint())
        {
            return m_transport;
        }

        var commandBuilder = new WatchdogCommandBuilder();
        var clientSettings = WatchdogSettings.CreateDefault();
        return new WatchdogClient(portName, clientSettings, commandBuilder);
    }

    public async Task StartAsync()
    {
        // This runs before the reader and enabled checks, so the file is removed even when the
        // method returns early.
        DeleteWatchdogFile(m_watchdogDisableCommandPath);

        if (m_serverConfigReader == null)
        {
            m_logger.LogError("Can't get access to config reader");
            return;
        }
        
        var serverSettings = m_serverConfigReader.TryGetServerSettings();

        if (!serverSettings.IsWatchdogEnabled)
        {
            m_logger.LogInfo($"{nameof(WatchdogService)}. Watchdog is disabled");
            return;
        }

        var interval = serverSettings.WatchdogStartIntervalMin;

        var port = serverSettings.WatchdogSerialPortName;
        
        var commandBuilder = new WatchdogCommandBuilder();

        var clientSettings = WatchdogSettings.CreateDefault();

        m_transport = new WatchdogClient(port, clientSettings, commandBuilder);

        // Subscribing before the status query lets commands that arrive during the query reach the
        // handler.
        m_transport.CommandReceived += MiddlewareTransportOnCommandReceived;

        var transportConnected = await m_transport.GetResetStatusAsync(m_cancellationTokenSource.Token);

        m_logger.LogInfo($"{nameof(WatchdogService)}. Watchdog is present: {transportConnected}");
        
        if (transportConnected)
        {
            SendCommandWatchdogIsFound();
        }

        // The loop reads m_transport on every pass, so m_transport must already be assigned at
        // this point.
        m_sendingTask = Task.Run(() => SendCommandTask(interval, m_cancellationTokenSource.Token));
        m_configurationWatcher.Start();
        
        m_logger.LogInfo($"{nameof(WatchdogService)}. Middleware is started port: {port}, interval: {interval}");
    }

    public async Task StopSessionAsync()
    {
        var transport = m_transport;

        if (transport == null)
        {
            return;
        }

        // Cancelling first makes the loop's pending delay throw into its outer catch, so the loop
        // is not left sending on a client that is being stopped.
        m_cancellationTokenSource.Cancel();

        await transport.StopAsync(CancellationToken.None);

        m_transport = null;

        m_logger.LogInfo($"{nameof(WatchdogService)}. Session is stopped");
    }

    /// <summary>The watchdog's session, as the server's update stops it before and starts it after (IWatchdogService).</summary>
    public Task StartMonitoring() => StartAsync();

    public Task StopMonitoring() => StopSessionAsync();

    public string GetStatus() => m_transport == null ? "Stopped" : "Started on " + m_transport.GetEndpoint();

    /// <summary>The board is reached through the server's own session (GetOrCreateSession), not through a channel.</summary>
    public IWatchdogChannel OpenChannel(string address) => throw new NotSupportedException("The watchdog is reached through its session on " + address);

    public string FindWatchdogPort()
    {
        if (m_transport != null)
        {
            return m_transport.GetEndpoint();
        }

        try
        {
            var portNames = System.IO.Ports.SerialPort.GetPortNames();
            var commandBuilder = new WatchdogCommandBuilder();
            foreach (var portName in portNames)
            {
                // Each probe gets its own client with WatchdogSettings(1000, 0, 1000) in place of
                // the defaults.
                var clientSettings = new WatchdogSettings(1000, 0, 1000);
                var client = new WatchdogClient(portName, clientSettings, commandBuilder);
                try
                {
                    // Wait blocks until the probe finishes, and a failed probe throws into the
                    // empty catch. For example, with ports COM1 and COM3, a failure on COM1 moves
                    // the probe on to COM3, and the first port that answers is returned.
                    client.GetInfoAsync(CancellationToken.None).Wait();
                    return portName;
                }
                catch (Exception ) 
                {
                    
                }
            }
        }
        catch (Exception ex)
        {
            m_logger.LogException(ex, nameof(FindWatchdogPort) + " error");
            throw;
        }
        
        // Reached when the machine reports no ports or when every probe failed.
        throw new WatchdogException("Watchdog not found");
    }

    public void Dispose()
    {
        // Only the watcher is released here; a running session is stopped separately through
        // StopSessionAsync.
        m_configurationWatcher.Changed -= ConfigurationFileChangedHandle;
        m_configurationWatcher.Dispose();
    }

    /// <summary>
    /// Sends the interval byte from settings every 15000 ms until cancelled. A failed send is
    /// logged and retried on the next cycle; cancellation ends the loop quietly.
    /// </summary>
    private async Task SendCommandTask(byte interval, CancellationToken cancellationToken)
    {
        try
        {
            // The outer catch swallows the OperationCanceledException from Task.Delay, so
            // cancellation ends the loop without logging.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await m_transport.SendCommandAsync(interval, cancellationToken);
                }
                catch (Exception e) when (!cancellationToken.IsCancellationRequested)
                {
                    // The filter lets exceptions thrown after cancellation skip this log and reach
                    // the outer catch.
                    m_logger.LogException(e, nameof(SendCommandTask));
                }
                await Task.Delay(SendCommandIntervalMillis, cancellationToken);
            }
        }
        catch (Exception) 
        {
            
        }
    }

    private void SendCommandWatchdogIsFound()
    {
        var @event = new WatchdogResetInvokedEvent();
        
        var initiator = EventInitiatorFactory.GetInitiator(SystemInitiatorTypes.Watchdog);
        
        EventDistributor.DistributeCoreEvent(CoreEvent.CreateSystemEvent(@event, initiator, EventCategories.Security));
    }

    private void MiddlewareTransportOnCommandReceived(object sender, WatchdogCommandEventArgs e)
    {
        // Events from senders that are not IWatchdogSession are ignored.
        if (!(sender is IWatchdogSession watchdogTransport))
        {
            return;
        }
        
        lock (m_transportLocker)
        {
            m_logger.LogError($"Watchdog port name: {watchdogTransport.GetEndpoint()}, received command: {e.Command}");

            if (e.Command == WatchdogCommandType.Alive)
            {
                // The stop runs on a pool task, so the handler does not await it while holding the
                // lock.
                StopSessionInBackground();
            }

            // This event is raised for every received command, Alive included.
            var watchdogNotRespondEvent = new WatchdogNotRespondEvent();
        
            var initiator = EventInitiatorFactory.GetInitiator(SystemInitiatorTypes.Watchdog);
        
            EventDistributor.DistributeCoreEvent(
                CoreEvent.CreateSystemEvent(watchdogNotRespondEvent, initiator, EventCategories.Security));
        }
    }

    private void StopSessionInBackground()
    {
        Task.Run(StopSessionSafeAsync);
    }
    
    private void ConfigurationFileChangedHandle()
    {
        // Stopping the watcher first keeps further notifications from queuing more stops; only the
        // next StartAsync starts it again.
        m_configurationWatcher.Stop();
        
        // The handler returns void, so the stop task is handed to TaskLauncher instead of being
        // awaited.
        TaskLauncher.LaunchTask(StopSessionAsync(), nameof(StopSessionAsync));
    }

    private void DeleteWatchdogFile(string path)
    {
        try
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
        catch (Exception e)
        {
            // The failure is logged rather than thrown, so StartAsync goes on to read the
            // settings.
            m_logger.LogException(e, nameof(DeleteWatchdogFile));
        }
    }

    private async Task StopSessionSafeAsync()
    {
        try
        {
            // This wrapper lets StopSessionInBackground fire and forget, with any failure logged
            // instead of lost.
            await StopSessionAsync();
        }
        catch (Exception e)
        {
            m_logger.LogException(e, nameof(StopSessionSafeAsync));
        }
    }
}
