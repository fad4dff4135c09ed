/*
 * Drives a serial watchdog device. Each public operation builds a byte frame with the shared
 * command builder and sends it through SendWithRetriesAsync. When every attempt fails, it raises
 * CommandReceived with the type of the failed command. The constructor creates the device and
 * parser from the endpoint, so each client has its own device. Most operations take their retry
 * and timing values from settings, but GetInfoAsync passes fixed ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.ClientServer.Watchdog;
using GardalorServer.Watchdog;

internal class WatchdogClient : IWatchdogSession
{
    private readonly ISerialDevice _device;
    private readonly WatchdogSettings _settings;
    private readonly WatchdogCommandBuilder _commandBuilder;
    private readonly string _endpoint;

    public string GetEndpoint()
    {
        return _endpoint;
    }

    /// <summary>
    /// Raised only when an operation exhausts its attempts; the argument names which operation
    /// failed, not a reply from the device.
    /// </summary>
    public event EventHandler<WatchdogCommandEventArgs> CommandReceived;

    public WatchdogClient(string endpoint, WatchdogSettings settings, WatchdogCommandBuilder commandBuilder)
    {
        _endpoint = endpoint;
        _settings = settings;
        _commandBuilder = commandBuilder;
        CommandTypeParser parser = new CommandTypeParser();
        _device = new SerialWatchdogDevice(endpoint, parser);
    }

    public async Task SendCommandAsync(byte command, CancellationToken cancellationToken = default(CancellationToken))
    {
        byte[] data = _commandBuilder.BuildSetValueCommand(command);
        CommandResult result = await SendWithRetriesAsync(_settings.RetryCount, data, cancellationToken);
        if (!result.Success)
        {
            CommandReceived?.Invoke(this, new WatchdogCommandEventArgs(WatchdogCommandType.Alive));
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        byte[] data = _commandBuilder.BuildRequestTwo();
        CommandResult result = await SendWithRetriesAsync(_settings.RetryCount, data, cancellationToken);
        if (!result.Success)
        {
            CommandReceived?.Invoke(this, new WatchdogCommandEventArgs(WatchdogCommandType.Stop));
        }
    }

    public async Task ResetAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        byte[] data = _commandBuilder.Set_StopIfCrcError();
        CommandResult result = await SendWithRetriesAsync(_settings.RetryCount, data, cancellationToken);
        if (!result.Success)
        {
            CommandReceived?.Invoke(this, new WatchdogCommandEventArgs(WatchdogCommandType.Reset));
        }
    }

    public async Task<WatchdogInfo> GetInfoAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        byte[] data = _commandBuilder.BuildRequestFour();
        // With exactly one attempt, an Error reply still costs the 1000 ms wait inside the loop
        // before failure is reported.
        int retryCount = 1;
        int channelId = 1000;
        int delay = 1000;
        CommandResult result = await SendWithRetriesAsync(retryCount, channelId, delay, data, cancellationToken);
        if (!result.Success)
        {
            CommandReceived?.Invoke(this, new WatchdogCommandEventArgs(WatchdogCommandType.GetInfo));
            // After the event, failure here becomes an exception, because there is no info to
            // return.
            throw new WatchdogException(Module.z<string>(2368500349u));
        }
        return result.Response.Info;
    }

    public async Task<bool> GetResetStatusAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        byte[] data = _commandBuilder.BuildRequestFive();
        CommandResult result = await SendWithRetriesAsync(_settings.RetryCount, data, cancellationToken);
        if (!result.Success)
        {
            CommandReceived?.Invoke(this, new WatchdogCommandEventArgs(WatchdogCommandType.GetResetStatus));
            // To the caller, a failed query looks the same as a reset status of false; only the
            // event tells them apart.
            return false;
        }
        return result.Response.ResetStatus;
    }

    private async Task<CommandResult> SendWithRetriesAsync(int retryCount, byte[] payload, CancellationToken cancellationToken)
    {
        // The reconnect delay goes in the second position and the timeout in the third, so they
        // reach the device call and the wait between attempts respectively.
        return await SendWithRetriesAsync(retryCount, _settings.ReconnectDelayMs, _settings.TimeoutMs, payload, cancellationToken);
    }

    private async Task<CommandResult> SendWithRetriesAsync(int retryCount, int channelId, int delay, byte[] payload, CancellationToken cancellationToken)
    {
        // A retryCount of zero or less skips the loop and returns failure without touching the
        // device.
        for (int attempt = 0; attempt < retryCount; attempt++)
        {
            try
            {
                WatchdogResponse response = await _device.SendAsync(payload, channelId);
                if (response.Type != WatchdogCommandType.Error)
                {
                    return new CommandResult(true, response);
                }
                // Only an Error reply waits before retrying; if cancelled, the resulting
                // OperationCanceledException escapes the method, since only TimeoutException is
                // caught.
                await Task.Delay(delay, cancellationToken);
            }
            catch (TimeoutException exception)
            {
                // A timeout is logged and the next attempt starts at once with no delay; any other
                // exception escapes to the caller.
                ErrorLog.GetLogger(Module.u<string>(3603186555u)).LogException(exception, Module.y<string>(3721868299u));
            }
        }
        // A null response marks failure, so callers read Response only after checking Success.
        return new CommandResult(false, null);
    }

    /// <summary>
    /// Immutable pairing of outcome and reply, used only inside this client.
    /// </summary>
    private class CommandResult
    {
        private readonly bool _success;
        private readonly WatchdogResponse _response;

        public bool Success
        {
            get
            {
                return _success;
            }
        }

        public WatchdogResponse Response
        {
            get
            {
                return _response;
            }
        }

        public CommandResult(bool success, WatchdogResponse response)
        {
            _success = success;
            _response = response;
        }
    }
}
