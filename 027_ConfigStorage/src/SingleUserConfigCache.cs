/*
 * Serves per-user copies of the common configuration through a bounded request queue worked by a
 * few background threads. TryGetConfigForUser enqueues a ConfigRequest and waits up to two minutes
 * on its handle. A ProcessRequest thread dequeues the request, builds the config with
 * GetConfigForUserInternal and hands it back on the request. The common config is kept zipped in
 * one shared field, stripped of server-side channel settings, and unzipped afresh for every
 * request. ApplyConfigBytes replaces that cached copy, and Dispose only stops the worker loops.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.Concurrent;
using System.Threading;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class SingleUserConfigCache : IConfigSession, IDisposable
{
    private readonly ServerProvidingService _serverProvidingService;
    private readonly ConfigGetter _configGetter;
    /// <summary>
    /// Ordinary requests are rejected once this many are queued; important ones are always
    /// accepted.
    /// </summary>
    private const int MAX_REQUESTS_COUNT = 500;
    /// <summary>
    /// Limits both how long a caller waits and how old a queued request may be before a worker
    /// drops it.
    /// </summary>
    private const int MAX_EXEC_TIME_MS = 120 * 1000;

    private readonly int _threadsCount;
    /// <summary>
    /// Null until the first request reads the file or ApplyConfigBytes supplies bytes.
    /// </summary>
    private byte[] _cachedCommonConfigZippedBase64;

    private volatile bool _disposed = false;
    private readonly ConcurrentQueue<ConfigRequest> _completers = new ConcurrentQueue<ConfigRequest>();

    public SingleUserConfigCache(ServerProvidingService serverProvidingService, ConfigGetter configGetter)
    {
        _serverProvidingService = serverProvidingService;
        _configGetter = configGetter;

        // Half the processors, capped at 4. For example, 1 processor gives 0, which is raised to
        // 1; 6 give 3; 16 give 4.
        _threadsCount = Math.Min(Environment.ProcessorCount / 2, 4);
        if (_threadsCount == 0)
        {
            _threadsCount = 1;
        }

        StartCompleterThreads();
    }

    public CommonConfig TryGetConfigForUser(AuthInfo authInfo, string serverUrl, bool isImportantRequest)
    {
        try
        {
            var completer = new ConfigRequest(authInfo, serverUrl);
            try
            {
                AddCompleter(completer, isImportantRequest);
                // The wait result is ignored. On timeout Config is still null, and with no
                // Exception set the method returns null.
                completer.WaitHandle.WaitOne(MAX_EXEC_TIME_MS);
            }
            catch (GardalorException)
            {
                return null;
            }
            if (completer.Config == null)
            {
                if (completer.Exception != null)
                {
                    throw completer.Exception;
                }
                return null;
            }
            return completer.Config;
        }
        catch (AggregateException ex)
        {
            // Rethrows the first inner exception so callers see the underlying error instead of
            // the wrapper.
            throw ex.InnerExceptions[0];
        }
    }

    public CommonConfig GetConfigForUserInternal(AuthInfo authInfo, string serverUrl)
    {
        var serverId = _serverProvidingService.SingleServerConfigReader.TryGetServerId();

        CommonConfig commonConfig;
        // Only the first call reads the file. Later calls unzip the cached bytes, which gives a
        // fresh object that the user conversion below can change without altering the cache.
        if (_cachedCommonConfigZippedBase64 == null)
        {
            commonConfig = _configGetter.GetConfigFromFile();
            RemoveServerSideSettings(commonConfig);
            _cachedCommonConfigZippedBase64 = ConfigZipper.GetZippedConfig(commonConfig);
        }
        else
        {
            commonConfig = ConfigZipper.GetUnzippedConfig(_cachedCommonConfigZippedBase64);
        }

        ConfigExtensions.ConvertToSingleUserConfig(commonConfig, authInfo, serverUrl, serverId);
        return commonConfig;
    }

    public void ApplyConfigBytes(byte[] zippedConfig)
    {
        // Compares references, so only the very same array instance is skipped; a new array with
        // equal content is processed again.
        if (zippedConfig == _cachedCommonConfigZippedBase64)
            return;

        var commonConfig = ConfigZipper.GetUnzippedConfig(zippedConfig);

        RemoveServerSideSettings(commonConfig);
        var resultZippedConfig = ConfigZipper.GetZippedConfig(commonConfig);

        _cachedCommonConfigZippedBase64 = resultZippedConfig;
    }

    public void Dispose()
    {
        _disposed = true;
    }

    private void AddCompleter(ConfigRequest completer, bool isImportantRequest)
    {
        if (_completers.Count < MAX_REQUESTS_COUNT || isImportantRequest)
        {
            _completers.Enqueue(completer);
            return;
        }

        throw new GardalorException("too many clients config receivers at the same time");
    }

    private void StartCompleterThreads()
    {
        for (int i = 0; i < _threadsCount; i++)
        {
            // Background threads do not keep the process alive when it exits; the stack size comes
            // from the service configuration.
            var thread = new Thread(ProcessRequest, CameraServiceFactory.GetFactory().GetConfiguration().GetThreadStackSize())
            {
                IsBackground = true,
                Name = $"MultiServerBackuper_getClientsInfo_{i + 1}",
                Priority = ThreadPriority.Normal
            };
            thread.Start();
        }
    }

    private void RemoveServerSideSettings(CommonConfig commonConfig)
    {
        foreach (var secChannelConfig in commonConfig.ChannelsConfig.SecChannels)
        {
            (secChannelConfig.Zones as List<MDZoneDef>)?.Clear();
            secChannelConfig.SheduledTasksList = null;
            secChannelConfig.EventProcessorsSettings = null;
            secChannelConfig.EventHandlers = null;
            secChannelConfig.ArchiveSheduleWeekIntervals = null;
            secChannelConfig.ExternalDeviceInformation = null;
            secChannelConfig.OnvifSettings = null;
            secChannelConfig.PanoramicMode = null;
            secChannelConfig.WasherParameters = null;
            secChannelConfig.ArchiveThinningSettings = null;
            secChannelConfig.PerspectiveSettings = null;
            secChannelConfig.SoundDetectorSettings = null;
        }
    }

    private void ProcessRequest()
    {
        while (!_disposed)
        {
            ConfigRequest completer = null;
            try
            {
                // An empty queue still passes through the finally block, so an idle worker polls
                // every 100 ms.
                _completers.TryDequeue(out completer);
                if (completer == null)
                {
                    continue;
                }

                // Requests older than the limit are dropped without being signalled; their
                // caller's wait, which has the same length, ends on its own and returns null.
                if ((DateTime.UtcNow - completer.ReceiveTime).TotalMilliseconds > MAX_EXEC_TIME_MS)
                {
                    continue;
                }

                try
                {
                    var config = GetConfigForUserInternal(completer.AuthInfo, completer.ServerUrl);
                    if (config != null)
                    {
                        completer.SetCommonConfig(config);
                    }
                }
                catch (Exception ex)
                {
                    // Storing the exception and setting the handle lets the waiting caller rethrow
                    // it at once instead of waiting out the timeout; the rethrow then gets the
                    // error logged below.
                    completer.Exception = ex;
                    completer.WaitHandle.Set();
                    throw;
                }

                continue;
            }
            catch (Exception ex)
            {
                ErrorReporter.LogException(ex, $"Ошибка при получении однопользовательской конфигурации для пользователя: {completer?.AuthInfo.UserName}");
            }
            finally
            {
                // Без этого тормозит отправка клиентам конфигов
                Thread.Sleep(100);
            }
        }
    }
}
