/*
 * Runs archive-fragment queries for one camera one after another. Each GetFragmentsAsync call
 * builds a work delegate that asks the camera service's archive substream for fragments between
 * two times and passes them to the caller's callback. The call then either starts that delegate as
 * the first task or chains it onto the previous task. The returned CancellationTokenSource lets
 * the caller drop a request; a dropped request still gets one callback, with an empty list. Play
 * parameters are stored separately, and defaults are returned when none were set.
 */
using System;
using System.Linq;
using Gardalor.RealTimeFrameProviding;
using System.Collections.Generic;
using Gardalor.IpDevices.Storage.Archive;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
public class ArchiveController : IDeviceArchiveController
{
    /// <summary>
    /// Null until SetPlayParameters is called; GetPlayParameters substitutes defaults for that
    /// case.
    /// </summary>
    ArchiveSubStreamParameters _archiveSubStreamParameters;
    readonly CameraServiceProvider _cameraService;
    /// <summary>
    /// Tail of the task chain; each new request continues from whatever task is stored here.
    /// </summary>
    Task _currentTask;
    /// <summary>
    /// Sources that can be cancelled in bulk; the work delegate and the bulk-cancel step lock on
    /// this list itself.
    /// </summary>
    readonly List<CancellationTokenSource> _currentCancellationTokenSrcList = new List<CancellationTokenSource>();

    public ArchiveController(CameraServiceProvider cameraService)
    {
        _cameraService = cameraService;
    }

    /// <summary>
    /// Returns at once with the request's source; the callback fires later on a task thread, with
    /// the fetched fragments or with an empty list after cancellation.
    /// </summary>
    public CancellationTokenSource GetFragmentsAsync(DateTime startTime, DateTime endTime, AsyncGetFragmentsResult resultCallback)
    {
        // Checked before anything is queued, so a missing archive substream fails the caller
        // synchronously instead of inside a task.
        if (_cameraService._archiveVideoSubStream == null)
            throw new NullReferenceException("Отсутствует архивный контроллер, невозможно получить фрагменты");

        var cancellationTokenSrc = new CancellationTokenSource();

        Action abortPerviousAndKeepCurrent = () =>
        {
            try
            {
                // Retries until fragments are fetched and delivered or the source is cancelled; a
                // failure in GetArchiveFragments or in the callback is logged and the same query
                // is repeated with no delay.
                while (!cancellationTokenSrc.IsCancellationRequested)
                {
                    try
                    {
                        var archiveFragments = _cameraService._archiveVideoSubStream.GetArchiveFragments(startTime, endTime);
                        resultCallback(startTime, endTime, archiveFragments);
                        // Returning here skips the empty-result callback below, while the finally
                        // block still removes the source.
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, "Ошибка при получении или обработке фрагментов");
                    }
                }

                // Reached only after cancellation, so the caller still receives exactly one
                // callback.
                resultCallback(startTime, endTime, new List<ArchiveFragment>());
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Ошибка при обработке фрагментов");
            }
            finally
            {
                // Runs on success, cancellation and error alike, so a finished request's source
                // does not stay in the list.
                lock (_currentCancellationTokenSrcList)
                {
                    _currentCancellationTokenSrcList.Remove(cancellationTokenSrc);
                }
            }
        };

        // Continuation body that runs after the previous task ends, however it ended; cancellation
        // is checked first so a request cancelled while it waited never queries the device.
        Action<Task> keepPrevAndAbortCurrent = t =>
        {
            if (cancellationTokenSrc.IsCancellationRequested)
                resultCallback(startTime, endTime, new List<ArchiveFragment>());
            else
                abortPerviousAndKeepCurrent();
        };

        if (_currentTask == null)
        {
            // The very first task is tracked by the token list with no lock; each later
            // continuation replaces it, so requests run one after another.
            _currentTask = new Task(abortPerviousAndKeepCurrent, TaskCreationOptions.LongRunning);
            _currentCancellationTokenSrcList.Add(cancellationTokenSrc);
            _currentTask.Start();
        }
        else
        {
            var cancelForced = false;
            lock (_currentCancellationTokenSrcList)
            {
                // When more than three sources are tracked, every one is cancelled and the list is
                // emptied.
                if (_currentCancellationTokenSrcList.Count > 3)
                {
                    cancelForced = true;
                    foreach (var cts in _currentCancellationTokenSrcList)
                        cts.Cancel();
                    _currentCancellationTokenSrcList.Clear();
                }
            }

            // After a forced cancel, the caller blocks for up to 15000 ms waiting for the current
            // tail; if it has not finished, a TimeoutException is thrown and nothing is chained.
            if (cancelForced && !_currentTask.Wait(15000))
                throw new TimeoutException("Не удалось дождаться завершения предыдущих задач на получение фрагментов");

            // The continuation always runs, so cancelling before it starts still lets
            // keepPrevAndAbortCurrent report an empty result. This request's source is
            // never added to the list.
            _currentTask = _currentTask.ContinueWith(keepPrevAndAbortCurrent);
        }

        return cancellationTokenSrc;
    }

    public void SetPlayParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed)
    {
        // Replaces any earlier parameters as a whole.
        _archiveSubStreamParameters = new ArchiveSubStreamParameters(startTime, dvrSearchMode, forward, speed);
    }

    public ArchiveSubStreamParameters GetPlayParameters()
    {
        // Defaults are the current UTC time, DvrSearchMode.Last, forward true and speed 1.0, built
        // as a new object on every call while unset.
        return _archiveSubStreamParameters ?? new ArchiveSubStreamParameters(DateTime.UtcNow, DvrSearchMode.Last, true, 1.0);
    }
}
