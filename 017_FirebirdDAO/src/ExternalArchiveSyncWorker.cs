/*
 * Runs external archive synchronization on a background thread that the constructor starts last,
 * after it checks its arguments, builds a SyncDataProvider and reads the frame split size and
 * operation timeout from the frames receiver. The thread loops until Dispose sets _started. On
 * each pass it waits while sync is disabled, the user is active, or the activity session since the
 * last successful sync is still running. Otherwise it opens a writer from its single write
 * session, runs cleanup, then syncs. _started and _IsEnabled are volatile because other threads
 * write them.
 */
using System;
using System.Threading;
using Gardalor.Util;

/// <summary>
/// Управляет процессом архивирования (запускает процесс в другом потоке).
/// </summary>
internal class ExternalArchiveSyncWorker : IDisposable
{
    /// <summary>
    /// Sleep length in ms for every wait in the loop; it is also passed to the inactivity check and
    /// to OpenWriter.
    /// </summary>
    const int _iTimeToSleepWhenSyncIsDisabled = 500;

    /// <summary>
    /// Stop flag: false while the thread should run. Dispose sets it to true, and both the outer
    /// and the inner loop test it.
    /// </summary>
    private volatile bool _started;

    private readonly SyncDataProvider _oSyncDataProvider;
    private readonly IWriteSessionFactory _oSyncMonitorProvider;
    private readonly double _dActivityTimeInMs;
    private readonly double _dTimeout;

    private volatile bool _IsEnabled;
    private readonly double _dFrameSplitSize;
    /// <summary>
    /// Can be changed at any time. When false, the thread idles in 500 ms sleeps and a running sync
    /// loop breaks at its next check.
    /// </summary>
    public bool IsSyncEnabled
    {
        get { return _IsEnabled; }
        set { _IsEnabled = value; }
    }

    /// <summary>
    /// Останавливает работу процесса синхронизации.
    /// </summary>
    public void Dispose()
    {
        // Only raises the flag. The thread sees it at its next check, so it may still be sleeping
        // or syncing when Dispose returns.
        _started = true;
    }

    /// <summary>
    /// Создает новый экземпляр класса <see cref="ExternalArchiveSyncWorker"/>.
    /// </summary>
    /// <param name="uuid">UUID клиента.</param>
    /// <param name="monitoring">Мониторинг.</param>
    /// <param name="archiveInfo">Данные архива.</param>
    /// <param name="archiveWriter">Клиент микросервиса архивации.</param>
    /// <param name="externalArchiveFramesReceiver">Клиент микросервиса внешнего архивирования.</param>
    /// <param name="externalSyncMonitorProvider">Провайдер мониторингов синхронизации.</param>
    /// <param name="activityTimeInMs">Длительность сессии активности, в мс. 0 - отсутствие бездействия</param>
    public ExternalArchiveSyncWorker(Guid uuid, IPendingItemQueue monitoring, ArchiveInfo archiveInfo, IArchiveWriter archiveWriter, 
        IExternalArchiveFramesReceiver externalArchiveFramesReceiver, IWriteSessionFactory externalSyncMonitorProvider,
        double activityTimeInMs = 0)
    {
        if (monitoring == null)
        {
            throw new ArgumentNullException(nameof(monitoring));
        }

        if (archiveInfo == null)
        {
            throw new ArgumentNullException(nameof(archiveInfo));
        }

        if (archiveWriter == null)
        {
            throw new ArgumentNullException(nameof(archiveWriter));
        }

        if (externalArchiveFramesReceiver == null)
        {
            throw new ArgumentNullException(nameof(externalArchiveFramesReceiver));
        }

        if (externalSyncMonitorProvider == null)
        {
            throw new ArgumentNullException(nameof(externalSyncMonitorProvider));
        }

        _oSyncMonitorProvider = externalSyncMonitorProvider;
        _dActivityTimeInMs = activityTimeInMs;

        _started = false;
        
        _oSyncDataProvider = new SyncDataProvider(uuid, monitoring, archiveInfo, archiveWriter, externalArchiveFramesReceiver);

        // Read once before the thread starts; the fields are readonly, so later changes on the
        // receiver are not seen.
        _dFrameSplitSize = externalArchiveFramesReceiver.GetSyncFrameSplitSize();
        _dTimeout = externalArchiveFramesReceiver.GetSyncOperationTimeOut();

        ThreadUtils.StartThread(SyncTasksMonitorThreadProc, "External Arch Sync");
    }

    private void SyncTasksMonitorThreadProc()
    {
        try
        {
            // Passed by ref so TimeHelper keeps its inactivity timing across passes.
            // lastSuccessedSync holds the Environment.TickCount of the last pass that ended with
            // LastSyncOperationOk, and 0 before any such pass.
            int iStartIntervalTime = 0;
            int lastSuccessedSync = 0;
            using (var syncIntervalIterator = _oSyncMonitorProvider.CreateWriteSession(_dFrameSplitSize))
            {
                while (!_started)
                {
                    try
                    {
                        if (!_IsEnabled)
                        {
                            Thread.Sleep(_iTimeToSleepWhenSyncIsDisabled);
                            continue;
                        }

                        if (!TimeHelper.IsUserInactive(ref iStartIntervalTime, _iTimeToSleepWhenSyncIsDisabled))
                        {
                            Thread.Sleep(_iTimeToSleepWhenSyncIsDisabled);
                            continue;
                        }

                        if (_dActivityTimeInMs > 0)
                        {
                            // While TimeHelper reports that lastSuccessedSync is still inside an
                            // activity session of _dActivityTimeInMs, the pass waits instead of
                            // syncing.
                            if (TimeHelper.IsInActivitySession(lastSuccessedSync, _dActivityTimeInMs))
                            {
                                Thread.Sleep(_iTimeToSleepWhenSyncIsDisabled);
                                continue;
                            }
                        }

                        using (var iterval = syncIntervalIterator.OpenWriter(_iTimeToSleepWhenSyncIsDisabled, _dTimeout))
                        {
                            if (iterval == null)
                            { 
                                // With no writer, the pass ends without cleanup, without sync and
                                // without the connection close below.
                                continue;
                            }

                            // Sync runs only after a successful cleanup and repeats while
                            // ExecSyncWithMonitoring returns true. It leaves early on stop, on
                            // disable, or on a cancellation request from the writer.
                            if (_oSyncDataProvider.ExecCleanup())
                            {
                                while (!_started && _oSyncDataProvider.ExecSyncWithMonitoring())
                                {
                                    if (!_IsEnabled || iterval.IsCancellationRequested)
                                    { 
                                        break;
                                    }
                                    bool bNeedWait;
                                    _oSyncDataProvider.ExecSync(out bNeedWait);
                                    iterval.SetDateFilter(_oSyncDataProvider.IntervalsWhenActivity);
                                    if (bNeedWait)
                                    {
                                        Thread.Sleep(_iTimeToSleepWhenSyncIsDisabled);
                                    }
                                }
                            }

                            if (_oSyncDataProvider.LastSyncOperationOk)
                            {
                                lastSuccessedSync = Environment.TickCount;
                            }
                            
                            _oSyncDataProvider.CloseArchiveConnection();
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure in one pass is logged, and the loop goes on with the next
                        // pass.
                        Logger.LogError(exc, "mdkwmdwkmk");
                    }
                }
            } 
            return;
        }
        catch (Exception exc)
        {
            // Reached only for failures outside a pass, such as creating or disposing the write
            // session, and the thread then ends. The finally closes the archive connection on
            // every exit, including the normal return.
            Logger.LogError(exc, "cklwkwk");
        }
        finally
        {
            _oSyncDataProvider.CloseArchiveConnection();
        }
    }
}
