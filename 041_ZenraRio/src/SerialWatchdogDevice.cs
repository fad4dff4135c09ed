/*
 * Sends one request frame to a watchdog over a serial port and returns its parsed reply. SendAsync
 * lets only one exchange run at a time, logs the request and response bytes, and turns IO and
 * timeout failures into an error response instead of throwing. ExchangeAsync opens a new port for
 * each call, writes the request, and has ReadResponse read one reply frame.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using GardalorServer.Watchdog;
using Localization;

internal class SerialWatchdogDevice : ISerialDevice
{
    private const int BaudRate = 9600;

    private const int DataBits = 8;

    private readonly string _portName;

    private readonly CommandTypeParser _commandTypeParser;

    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    private readonly IMcLogger _logger = ErrorLog.GetLogger(Module.z<string>(3628101347u));

    public SerialWatchdogDevice(string portName, CommandTypeParser commandTypeParser)
    {
        this._portName = portName;
        this._commandTypeParser = commandTypeParser;

        // The fields are assigned first, then an IOException is thrown if the port is not among
        // the system's port names.
        if (!SerialPort.GetPortNames().Contains(portName))
        {
            throw new IOException(string.Format(Module.w<string>(2491801574u), portName));
        }
    }

    public async Task<WatchdogResponse> SendAsync(byte[] request, int timeoutMs)
    {
        // The single-slot semaphore keeps exchanges on the port one at a time, and the finally
        // block releases it even when a call fails.
        await _semaphore.WaitAsync();

        try
        {
            _logger.LogDebug(string.Format(Module.u<string>(3200852836u), _portName, BitConverter.ToString(request)));
            var response = await ExchangeAsync(request, timeoutMs);
            _logger.LogDebug(string.Format(Module.u<string>(1877923425u), _portName, BitConverter.ToString(response)));
            return new WatchdogResponse(response);
        }
        catch (Exception exception) when (exception is IOException || exception is TimeoutException)
        {
            // Exceptions other than IO and timeout errors still reach the caller, after the
            // semaphore is released.
            _logger.LogException(exception, Module.u<string>(2069988231u));
            return WatchdogResponse.CreateErrorResponse();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task<byte[]> ExchangeAsync(byte[] request, int timeoutMs)
    {
        byte[] response = null;

        // The blocking port calls run on a long-running task so the awaiting caller is not
        // blocked.
        await Task.Factory.StartNew(
            () =>
            {
                using (var serialPort = new SerialPort(_portName, BaudRate, Parity.None, 8, StopBits.One))
                {
                    // Each read or write that stalls past timeoutMs throws a TimeoutException,
                    // which SendAsync catches.
                    serialPort.ReadTimeout = timeoutMs;
                    serialPort.WriteTimeout = timeoutMs;
                    serialPort.Open();
                    serialPort.Write(request, 0, request.Length);

                    response = ReadResponse(serialPort);
                }
            },
            CancellationToken.None,
            TaskCreationOptions.LongRunning,
            TaskScheduler.Current).ConfigureAwait(false);

        return response;
    }

    private byte[] ReadResponse(SerialPort port)
    {
        // A frame whose command byte parses as Error has only that one byte.
        var commandByte = (byte)port.ReadByte();

        if (_commandTypeParser.ParseCommandType(commandByte) == WatchdogCommandType.Error)
        {
            return new byte[] { commandByte };
        }

        var trailerLength = 2;
        var length = (byte)port.ReadByte();

        // A frame is the command byte, the length byte, the payload and a 2-byte trailer. For
        // example, a length of 5 gives a 9-byte array, and the loop fills the last 7 bytes.
        var response = new byte[2 + length + trailerLength];
        response[0] = commandByte;
        response[1] = length;
        var offset = 2;
        // A single Read can return fewer bytes than requested, so the loop keeps reading until the
        // array is full.
        while (offset < response.Length)
        {
            offset += port.Read(response, offset, response.Length - offset);
        }
        return response;
    }
}
