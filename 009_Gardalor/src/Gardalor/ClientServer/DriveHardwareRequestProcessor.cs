/*
 * Serves a client request that either returns the disk drive hardware list or formats one named
 * drive, streaming results through _queue, which is exposed to the base class as queueReader. A
 * hardware-list request queues its answer once in _Initialize. A format request starts a
 * background thread in _Initialize, and each later _PrepareDataForSending call polls that thread.
 * When the format succeeds, the poll queues a fresh hardware list. While the format is still
 * running, the poll queues a keep-alive event every 45 seconds and gives up waiting after 10
 * minutes. _WorkDone stays false while the format is awaited or items remain queued, and _Release
 * aborts a thread that is still alive.
 */
using System;
using System.Threading;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = true, CanExecuteWhenIncorrectState = true)]
    internal class DriveHardwareRequestProcessor : StreamedRequestProcessor<DriveHardwareRequest, object>
    {
        #region Variables

        private readonly IAuthorizator _authorizator;

        /// <summary>
        /// Created in the constructor and set to null in _Release, so no queueing may happen after
        /// release.
        /// </summary>
        private DataQueue<object> _queue;

        /// <summary>
        /// Written only by the format thread, and only after FormatDrive returns without throwing;
        /// read by the poll once Join reports that the thread has ended.
        /// </summary>
        private volatile bool _formatResultStatus;
        /// <summary>
        /// True from the start of the format until the thread ends or the 10-minute limit passes;
        /// it holds _WorkDone at false even while the queue is empty.
        /// </summary>
        private volatile bool _formatIsWaiting;
        /// <summary>
        /// Both times are Environment.TickCount millisecond values and are compared only through
        /// subtraction.
        /// </summary>
        private int _formatLastKeepAliveTime;
        private int _formatStartTime;
        private Thread _formatThread;

        private readonly global::DiskDriveService _hardwareDiskDrivesService;

        #endregion //Variables

        #region Methods

        public override string ToString()
        {
            return "DriveHardwareRequestProcessor";
        }

        public DriveHardwareRequestProcessor(PlatformServicesProvider platformServicesProvider, IAuthorizator authorizator)
        {
            _hardwareDiskDrivesService = platformServicesProvider.GetDiskDriveService();
            _authorizator = authorizator;
            MaxSentObjects = 5;
            _queue = new DataQueue<object>(32, false, false);
            queueReader = _queue;
        }

        protected override void _Initialize(DriveHardwareRequest request)
        {
            if(request.Action == DriveHardwareRequest.SetDriveHardwaresAction.GetHardwares)
            {
                _queue.Enqueue(_hardwareDiskDrivesService.GetHardwares());
            }
            else if(request.Action == DriveHardwareRequest.SetDriveHardwaresAction.Format)
            {
                // A ThreadAbortException raised by the abort in _Release is swallowed. Any other
                // exception is logged and leaves _formatResultStatus false.
                _formatThread = new Thread(() =>
                {
                    try
                    {
                        _hardwareDiskDrivesService.FormatDrive(request.DriveName);
                        _formatResultStatus = true;
                    }
                    catch(ThreadAbortException)
                    {
                    }
                    catch(Exception ex)
                    {
                        global::Logger.LogException(ex, "fdfmkvfkfdkmfkdf");
                    }
                }) { IsBackground = true, Name = "FormatDrive" };
                // The flags and times are set before Start, so the first poll already sees the
                // format as awaited.
                _formatIsWaiting = true;
                _formatLastKeepAliveTime = Environment.TickCount;
                _formatStartTime = Environment.TickCount;
                _formatThread.Start();
            }
        }

        protected override void _PrepareDataForSending(DriveHardwareRequest request)
        {
            if(_formatIsWaiting)
            {
                if(_formatThread == null)
                    return;

                // Each poll blocks for at most 500 ms while waiting for the format thread to end.
                if(_formatThread.Join(500))
                {
                    _formatIsWaiting = false;
                    // When the format failed, nothing is queued and _WorkDone turns true at once,
                    // so the client receives no hardware list.
                    if(_formatResultStatus)
                    {
                        _queue.Enqueue(_hardwareDiskDrivesService.GetHardwares());
                        return;
                    }
                }
                else
                {
                    // стоит защита от залипания потока форматирования
                    if(Environment.TickCount - _formatStartTime > 600000)
                    {
                        _formatIsWaiting = false;
                        return;
                    }
                    // форматирование занимает много времени, нужно 
                    // периодически отправлять пустой контейнер,
                    // чтобы закрытия соединения не происходило по таймауту
                    if(Environment.TickCount - _formatLastKeepAliveTime > 45000.0)
                    {
                        _formatLastKeepAliveTime = Environment.TickCount;
                        _queue.Enqueue(new KeepAliveEvent());
                    }
                }
            }
        }

        /// <summary>
        /// Example: with the format finished and two items still queued, the result is false until
        /// the base class drains them.
        /// </summary>
        protected override bool _WorkDone { get { return !_formatIsWaiting && !(_queue.Count > 0); } }

        protected override void _Release()
        {
            _queue = null;
            if(_formatThread != null && _formatThread.IsAlive)
                _formatThread.Abort();
        }

        protected override Exception _ValidateRequestSafe(DriveHardwareRequest request)
        {
            if(!LtvGorizontEditionCapabilities.IsSupportDriveHadwareInfo(LtvGorizontEditionCapabilities.GetCurrentServerEdition()))
                return new Exception("Установка настроек дисков не поддерживается.");

            if(_authorizator.CanConfigure(request.AuthInfo) || _authorizator.AuthenticateSuperUser(request.AuthInfo))
                return null;

            // This is reached only when neither the configure right nor the superuser check
            // passes, and it runs before the access-denied exception is built.
            CheckAntiFloodWhenIncorrectLoginOrPassword();

            return new ServerAccessDeniedException(GetType().Name);
        } 

        #endregion //Methods
    }
}
