/*
 * Runs number recognition for one video channel. ProcessVideoFrame pushes incoming frames into a
 * bounded FrameQueue and signals _ewhGotFrame. A background thread started by Start pulls them
 * through FrameQueueSource, converts each display image into a pinned Y8 matrix, runs a
 * ProcessUnitCalc over it, and queues every resulting Decision into a prioritized event queue that
 * raises NumberRecognized. ProcessImage, ProcessImageByVariants and ProcessFrame offer synchronous
 * paths over the same composite algorithm, blockers and aggregator built in the constructor. The
 * expected order is constructor, Initialize, then Start and Stop (with IsSuspended toggling the
 * worker), then Deinit and Dispose.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

using Recar2.Algorithms;
using Recar2.Convenient;
using Recar2.DecisionBlocker;
using Recar2.ProcessUnit;

using Dalledor.Diagnostics.Logs;
using Dalledor.IPL.Collections;
using Dalledor.IPL.Primitives;
using Dalledor.Imaging;
using Dalledor.Verify;



#endregion

namespace Recar2.Core
{
    /// <summary>
    /// Single processing unit.
    /// </summary>
    internal sealed class ProcessUnit : IFrameLimited, IDisposable
    {
        #region Matrix Image Data Class

        /// <summary>
        /// Y8 image view built over the pinned address of a matrix data array; it owns the GCHandle
        /// so that disposing the view also releases the pin.
        /// </summary>
        private sealed class MatrixImageData : ImageData
        {
            /// <summary>
            /// Pinned handle on the matrix data array; the slice address stays fixed only while
            /// this handle is allocated.
            /// </summary>
            private readonly GCHandle _gch;

            public MatrixImageData (GCHandle gch, int width, int height)
                : base (new ImageDataSlice (gch.AddrOfPinnedObject (), width), width, height, ImageDataFormat.Y8)
            {
                _gch = gch;
            }

            #region Dispose Managed Overriden

            /// <summary>
            /// The pin is freed before base disposal, so after this call the address held by the
            /// slice no longer refers to fixed memory.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                _gch.Free ();
                base.Dispose (disposing);
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Outcome of a blocking fetch: either a frame was copied out or the cancel handle fired
        /// first.
        /// </summary>
        private enum FetchFrameResult
        {
            /// <summary>
            /// OK.
            /// </summary>
            /// <remarks> Frame has been fetched. </remarks>
            Success,

            /// <summary>
            /// Task aborted (e.g. Task.Action returned at once).
            /// </summary>
            TaskCanceled,
        }

        /// <summary>
        /// Blocking frame supplier for the worker loop; the only implementation wraps the shared
        /// frame queue.
        /// </summary>
        private interface IFrameSource
        {
            FetchFrameResult FetchFrame (FrameInfo frame);
        }

        /// <summary>
        /// Blocks the caller until the queue holds a frame or the cancellation handle is signaled.
        /// </summary>
        private sealed class FrameQueueSource : IFrameSource
        {
            private readonly FrameQueue    _frameBuffer;
            private readonly EventWaitHandle _evtGotFrame;

            /// <summary>
            /// The cancel handle sits at index 0, so WaitAny returning 0 means cancellation; when
            /// both are signaled WaitAny reports the lowest index, so cancellation wins.
            /// </summary>
            private readonly WaitHandle[] _cancelOrGotFrame;
            private readonly object _syncRoot = new object ();

            public FrameQueueSource (FrameQueue frameBuffer, WaitHandle evtCancel, EventWaitHandle evtGotFrame)
            {
                _frameBuffer      = frameBuffer;
                _evtGotFrame      = evtGotFrame;
                _cancelOrGotFrame = new WaitHandle[] { evtCancel, evtGotFrame };
            }

            #region Implementation of IFrameSource

            /// <summary>
            /// Loops: under the lock it tries to dequeue, and on an empty queue it resets the
            /// got-frame event and waits on cancel-or-frame; a wake by a new frame retries the
            /// dequeue.
            /// </summary>
            public FetchFrameResult FetchFrame (FrameInfo frame)
            {
                do
                {
                    lock (_syncRoot)
                    {
                        var absorbedMatrix = _frameBuffer.TryDequeue ();
                        if (absorbedMatrix != null)
                        {
                            // Copies the dequeued frame into the caller's FrameInfo, so the worker
                            // owns its own instance for processing.
                            absorbedMatrix.CopyTo (frame, true);
                            return FetchFrameResult.Success;
                        }

                        // Reset only after the queue was seen empty, so the following wait blocks
                        // until ProcessVideoFrame sets the event again.
                        _evtGotFrame.Reset ();
                    }
                }
                while (WaitHandle.WaitAny (_cancelOrGotFrame, Timeout.Infinite) != 0);

                // Reached only when WaitAny returned index 0, the cancellation handle.
                return FetchFrameResult.TaskCanceled;
            }

            #endregion
        }

        /// <summary>
        /// Calculator used by ProcessFrame, created lazily on the first call and kept so
        /// consecutive ProcessFrame calls share one calculator; the worker thread uses its own.
        /// </summary>
        private ProcessUnitCalc _calc;

        private readonly ILog Log;
        private Thread                  _thread;
        private int                     _frameQueueSize;
        /// <summary>
        /// Producer/consumer queue: filled by ProcessVideoFrame, drained by the worker; its
        /// capacity follows Configuration.Parameters.FrameQueueSize.
        /// </summary>
        private readonly FrameQueue     _frameBuffer;
        /// <summary>
        /// Created in Initialize; while it is null the frame counts in PerformanceData read as
        /// zero.
        /// </summary>
        private FrameQueuePerformanceCounter _frameBufferPerformanceCounter;
        /// <summary>
        /// Signaled while the unit is not suspended; the worker blocks on it during suspension. It
        /// starts signaled.
        /// </summary>
        private readonly ManualResetEvent   _ewhActivate;                  // manual
        /// <summary>
        /// Set by the producer for every enqueued frame and reset by the consumer when it finds the
        /// queue empty.
        /// </summary>
        private readonly ManualResetEvent   _ewhGotFrame;                  // manual
        /// <summary>
        /// Moves event raising out of the worker loop; Deinit disposes it and Initialize replaces a
        /// disposed one.
        /// </summary>
        private LimitedConcurrencyEventQueue<DecisionEventArgs> _recognizedEventArgsQueue;

        /// <summary>
        /// A new source is made on each Start and cancelled by Stop; the worker reads its token
        /// when the thread begins.
        /// </summary>
        private volatile CancellationTokenSource _stopCancellationSource;

        private readonly IDecisionBlocker _decisionBlocker;
        private readonly IDecisionAggregator _decisionAggregator;
        private ImageMetadataHelper _metadataHelper;
        private readonly CompositeAlgorithm _compositeAlgorithm;
        private readonly DecisionHelper _decisionHelper;
        /// <summary>
        /// Written by SetMotionState from outside and handed to the calculator before each frame is
        /// processed.
        /// </summary>
        private bool _externalMotionFlag;

        #region Implementation Processing Image

        /// <summary>
        /// Provides synchronous processing of single image.
        /// </summary>
        /// <param name="matrix">
        /// The processing image.
        /// See <see cref="Matrix"/> for details.
        /// </param>
        /// <param name="cancellationToken">
        /// External cancellation token.
        /// <para />
        /// Default value is <see langword="default(CancellationToken)"/>.
        /// </param>
        /// <returns>
        /// Results of processing <paramref name="matrix"/>.
        /// </returns>
        /// <exception cref="OperationCanceledException">
        /// Processing aborted by external cancelation.
        /// </exception>
        public IEnumerable<Decision> ProcessImage (Matrix matrix,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Uses a fresh calculator per call, disposed when the call ends; a zero-sized image
            // returns the shared empty array without creating one.
            Argument.IsNotNull (matrix, nameof (matrix));
            MustBeInitialized ();

            if (matrix.Width == 0 || matrix.Height == 0)
            {
                return Preallocated<Decision>.EmptyArray;
            }

            // At first obtain calculator for use throughly all the operation.
            using (var calc = CreateCalc ())
            {
                // An already requested cancellation yields an empty result here rather than an
                // exception.
                return !cancellationToken.IsCancellationRequested
                    ? calc.Recognize (matrix, cancellationToken)
                    : Preallocated<Decision>.EmptyArray;
            }
        }
        /// <summary>
        /// Same flow as ProcessImage, but returns plate variants; an empty image or a cancelled
        /// token gives PlateVariant.NoVariants.
        /// </summary>
        public IEnumerable<PlateVariant> ProcessImageByVariants (Matrix matrix,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            Argument.IsNotNull (matrix, nameof (matrix));
            MustBeInitialized ();

            if (matrix.Width == 0 || matrix.Height == 0)
            {
                return PlateVariant.NoVariants;
            }

            // At first obtain calculator for use throughly all the operation.
            using (var calc = CreateCalc ())
            {
                return !cancellationToken.IsCancellationRequested
                    ? calc.RecognizeByVariants (matrix, cancellationToken)
                    : PlateVariant.NoVariants;
            }
        }

        /// <summary>
        /// Unlike ProcessImage, this reuses _calc across calls; hasMotion stays false when
        /// cancellation is already requested and Process is skipped.
        /// </summary>
        public Decision[] ProcessFrame (Matrix matrix, FrameInfo frameInfo, out bool hasMotion,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            Argument.IsNotNull (frameInfo, nameof (frameInfo));
            MustBeInitialized ();

            hasMotion = false;

            if (_calc == null)
            {
                _calc = CreateCalc ();
            }

            return !cancellationToken.IsCancellationRequested
                       ? _calc.Process (matrix, frameInfo, out hasMotion, cancellationToken)
                       : Preallocated<Decision>.EmptyArray;
        }

        #endregion
        #region Private Implementation

        /// <summary>
        /// Every public processing entry calls this first; it throws through State when Initialize
        /// has not run or Deinit has cleared the flag.
        /// </summary>
        private void MustBeInitialized ()
        {
            State.IsTrue (IsInitialized, $"{nameof (ProcessUnit)} is not initialized.");
        }

        /// <summary>
        /// Optionally stamps the best frame, then queues the decision; a decision whose plate is
        /// undefined is queued at LowPriority, any other at NormalPriority.
        /// </summary>
        private void RaiseNumberRecognized (Decision decision)
        {
            var evtArgs = new DecisionEventArgs (decision);

            if (Utils.ShowDateWithCam)
            {
                // The stamp is drawn only when the best frame is a FrameInfo; the text is time,
                // then day.month.year, an underscore and the channel name.
                if (evtArgs.Decision.BestFrame is FrameInfo frame)
                {
                    // place time stamp onto frame image
                    var stampText = string.Format ("{0:HH:mm:ss dd.MM.yyyy}_{1}",
                        frame.TimeStamp, VideoChannel.ChannelName);
                    // Created on first use and reused for every later stamp.
                    if (_metadataHelper == null)
                    {
                        _metadataHelper = new ImageMetadataHelper ();
                    }

                    // A failed render is only logged; the decision is still queued without the
                    // stamp.
                    try
                    {
                        _metadataHelper.RenderMetadata (frame, stampText);
                    }
                    catch (Exception ex)
                        when (!ex.IsCritical ())
                    {
                        Log.Error ("ImageMetadataHelper.RenderMetadata() failed.", ex);
                    }
                }
            }

            var priority = evtArgs.Decision.Plate.IsUndefined
                ? EventArgPriority.LowPriority
                : EventArgPriority.NormalPriority;

            // push to event queue
            if (!_recognizedEventArgsQueue.TryAddEvent (evtArgs, priority))
            {
                // When the queue refuses the event, the decision is dropped with a warning and no
                // NumberRecognized is raised for it.
                Log.Warn (string.Format ("Reject {0}. Full recognized queue.", evtArgs.Decision));
            }
        }

        /// <summary>
        /// Callback given to _recognizedEventArgsQueue; with no subscribers the null-conditional
        /// call does nothing.
        /// </summary>
        private void OnNumberRecognizedFromQueue (DecisionEventArgs args)
        {
            NumberRecognized?.Invoke (this, args);
        }

        /// <summary>
        /// Raised from the calculator's MotionChanged; subscribers run asynchronously through
        /// BeginInvoke, and the handler itself is passed as state so the callback can end the call.
        /// </summary>
        private void AlgOnMotionChanged (object sender, MotionDetectedEventArgs args)
        {
            // Come from previous thread!

            var handler = MotionDetected;
            // ReSharper disable once PossibleNullReferenceException
            handler?.BeginInvoke (this, args, OnMotionDetectProcessed, handler);
        }

        /// <summary>
        /// EndInvoke rethrows any exception a subscriber threw; non-critical ones are logged so the
        /// asynchronous callback does not fail.
        /// </summary>
        private void OnMotionDetectProcessed (IAsyncResult ar)
        {
            var handler = (EventHandler<MotionDetectedEventArgs>)ar.AsyncState;
            try
            {
                handler.EndInvoke (ar);
            }
            catch (Exception ex)
                when (!ex.IsCritical ())
            {
                Log.Error ("ProcessUnit.OnMotionDetectProcessed failed.", ex);
            }
        }

        #region Implementation of IFrameLimited

        /// <summary>
        /// Producer side. The capacity is re-read on every frame, so a config change applies at the
        /// next frame: stored 10 and configured 20 makes the queue capacity 20 before this enqueue.
        /// </summary>
        void IFrameLimited.ProcessVideoFrame (DateTime created, IFrameMetadata metadata)
        {
            if (Configuration.Parameters.FrameQueueSize != _frameQueueSize)
            {
                _frameQueueSize = Configuration.Parameters.FrameQueueSize;
                _frameBuffer.Capacity = _frameQueueSize;   // Resize!
            }

            // absorbs frame to the internal frame queue at once
            var res = _frameBuffer.Enqueue (created, metadata);
            // The enqueue result is recorded only after Initialize has created the counter.
            _frameBufferPerformanceCounter?.Enqueue (res, created);
            // Wakes a worker blocked in FrameQueueSource.FetchFrame.
            _ewhGotFrame.Set ();
        }

        #endregion

        /// <summary>
        /// Pins matrix.Data and wraps it; ProcThread disposes the previous view before resizing and
        /// locks again afterwards, so the pin is taken on the data as it is after the resize.
        /// </summary>
        private ImageData Lock (Matrix matrix)
        {
            // pin managed memory
            var gch = GCHandle.Alloc (matrix.Data, GCHandleType.Pinned);

            return new MatrixImageData (gch, matrix.Width, matrix.Height);
        }

        /// <summary>
        /// Copies four configuration values at creation time; of these, the worker refreshes only
        /// MotionDetectMethod per frame.
        /// </summary>
        private ProcessUnitCalc CreateCalc ()
        {
            return new ProcessUnitCalc (VideoChannel, _compositeAlgorithm, _decisionBlocker, _decisionAggregator)
            {
                IsCopyImagesInMotionsFrames = Configuration.Parameters.IsCopyImagesInMotionsFrames,
                MotionDetectMethod = Configuration.Parameters.MotionDetectMethod,
                DecisionKeepTimeout = Configuration.Parameters.DecisionKeepTimeout,
                FrozenCounter = Configuration.Parameters.FrozenCounter
            };
        }

        /// <summary>
        /// Worker loop: handles suspension, fetches a frame, converts it into the pinned matrix,
        /// processes it and raises the decisions until the token is cancelled.
        /// </summary>
        private void ProcThread (CancellationToken cancellation)
        {
            // Index 0 is cancellation, so a WaitAny result of 0 ends the loop.
            var hs        = new[] { cancellation.WaitHandle, _ewhActivate };
            var fqWrapper = new FrameQueueSource (_frameBuffer, cancellation.WaitHandle, _ewhGotFrame);
            var matrix    = new Matrix ();
            // Pinned view over matrix; recreated whenever the incoming image size changes and
            // released in the finally block.
            ImageData gcImage = null;

            try
            {
                using (var calc = CreateCalc ())
                {
                    // Motion changes from this calculator are forwarded to MotionDetected for as
                    // long as the calculator lives.
                    calc.MotionChanged += AlgOnMotionChanged;

                    while (!cancellation.IsCancellationRequested)
                    {
                        try
                        {
                            // Process the best state.
                            if (_bestStateRefreshIntervalFrameCount >= BestStateRefreshInterval)
                            {
                                _bestStateRefreshIntervalFrameCount = 0;
                                BestAverageStage = calc.Stage;
                                calc.Stage = ProcessUnitStage.Unknown;
                            }

                            // But wait here separately.
                            if (IsSuspended)
                            {
                                _bestStateRefreshIntervalFrameCount = 0;
                                calc.Stage          = ProcessUnitStage.NotActive;
                                BestAverageStage    = calc.Stage;
                                if (WaitHandle.WaitAny (hs, Timeout.Infinite) == 0)
                                {
                                    break;
                                }

                                // Suspension may have been set again right after the wake, so the
                                // check repeats before fetching a frame.
                                if (IsSuspended)
                                {
                                    continue;       // fast that activated and suspended, then wait again for new frame
                                }
                            }

                            // Get new FrameInfo with image stored in FrameMetadata.
                            var frameInfo = new FrameInfo ();
                            // Blocks until a frame arrives; cancellation during the wait ends the
                            // loop.
                            if (fqWrapper.FetchFrame (frameInfo) == FetchFrameResult.TaskCanceled)
                            {
                                break;
                            }

                            // Frames without FrameMetadata or without a DisplayMatrix are skipped
                            // and do not count toward the refresh interval.
                            if (frameInfo.Metadata is FrameMetadata meta)
                            {
                                var image = meta.DisplayMatrix;
                                if (image == null)
                                {
                                    continue;
                                }

                                // ensure image width and image height the same as stored one
                                if (matrix.Width != image.Width || matrix.Height != image.Height)
                                {
                                    // Resize
                                    gcImage?.Dispose ();
                                    matrix.Resize (image.Width, image.Height);
                                    // Lock matrix
                                    gcImage = Lock (matrix);
                                }

                                // Copy image from metadata to pinned matrix
                                ColorSpaceConverter.Convert (image, gcImage);
                            }
                            else continue;

                            // Harden the state.
                            calc.SetMotionState (_externalMotionFlag);

                            // *** Update algorithm parameters. ***
                            calc.MotionDetectMethod = Configuration.Parameters.MotionDetectMethod;

                            bool hasMotion;
                            var result = calc.Process (matrix, frameInfo, out hasMotion, cancellation);
                            // Results of a pass during which cancellation was requested are not
                            // raised.
                            if (cancellation.IsCancellationRequested)
                            {
                                break;
                            }

                            // Each decision is stamped if configured and queued; raising happens
                            // through the event queue callback.
                            foreach (var decision in result)
                            {
                                RaiseNumberRecognized (decision);
                            }

                            // Counts only frames that went through Process without an exception.
                            _bestStateRefreshIntervalFrameCount++;
                        }
                        catch (Exception ex)
                            when (!ex.IsCritical ()
                                  && !(ex is ThreadAbortException) && !(ex is OperationCanceledException))
                        {
                            // A non-critical failure on one frame is logged and the loop goes on;
                            // abort and cancellation exceptions are filtered out so they reach the
                            // outer handlers and end the thread.
                            Log.Error ("ProcThread fail.", ex);
                        }
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                Log.Warn ("ProcessUnit Thread: abnormal termination (aborted).", ex);
            }
            catch (OperationCanceledException ex)
            {
                Log.Warn ("ProcessUnit Thread: cancellation.", ex);
            }
            finally
            {
                // Releases the pin on the matrix data however the loop ends.
                gcImage?.Dispose ();
            }
        }

        #endregion

        /// <summary>
        /// Rejects parameters lacking a video channel, decision helper or configuration, then
        /// builds the blockers, the aggregator, the composite algorithm and the frame queue once
        /// for the unit's lifetime.
        /// </summary>
        internal ProcessUnit (ProcessUnitInitParameters parameters)
        {
            Argument.IsNotNull (parameters, nameof (parameters));
            Argument.IsTrue (parameters.VideoChannel != null, nameof (parameters),
                $"{nameof (ProcessUnitInitParameters.VideoChannel)} must be specified.");
            Argument.IsTrue (parameters.DecisionHelper != null, nameof (parameters),
                $"{nameof (ProcessUnitInitParameters.DecisionHelper)} must be specified.");
            Argument.IsTrue (parameters.Configuration != null, nameof (parameters),
                $"{nameof (ProcessUnitInitParameters.Configuration)} must be specified.");

            VideoChannel   = parameters.VideoChannel;
            _decisionHelper = parameters.DecisionHelper;
            Configuration  = parameters.Configuration;
            Log            = VideoChannel.Log;
            // Event queue with the same arguments Initialize uses when it has to replace a
            // disposed one.
            _recognizedEventArgsQueue = new LimitedConcurrencyEventQueue<DecisionEventArgs> (OnNumberRecognizedFromQueue, 35, 1);
            // Starts signaled so a newly started worker is not held in suspension.
            _ewhActivate = new ManualResetEvent (true);
            _ewhGotFrame = new ManualResetEvent (false);
            // Three blockers combined into one, all built from the same configuration; the first
            // two also take the decision helper and channel.
            _decisionBlocker = new CompositeDecisionBlocker (new IDecisionBlocker[]
            {
                new DuplicateDecisionBlocker (Configuration, parameters.DecisionHelper, VideoChannel),
                new FrozenDecisionBlocker (Configuration, parameters.DecisionHelper, VideoChannel),
                new DirectionalDecisionBlocker (Configuration),
            });
            // The decision helper is the only aggregator in the composite.
            _decisionAggregator = new CompositeDecisionAggregator (new IDecisionAggregator[]
            {
                parameters.DecisionHelper
            });

            // Composite Part
            _compositeAlgorithm = CreateCompositeAlgorithm (parameters, VideoChannel.ChannelName);

            // Initial capacity; ProcessVideoFrame resizes the queue when the configured size
            // changes later.
            _frameQueueSize = Configuration.Parameters.FrameQueueSize;
            _frameBuffer = new FrameQueue (_frameQueueSize);
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Guarded by IsDisposed, so a second call does nothing.
        /// </summary>
        public void Dispose ()
        {
            if (!IsDisposed)
            {
                _stopCancellationSource?.Dispose ();
                _ewhActivate.Dispose ();
                _ewhGotFrame.Dispose ();

                // dispose member
                _compositeAlgorithm.Dispose ();

                IsDisposed = true;
            }
        }

        #endregion

        #region Control the Phases Pipeline

        /// <summary>
        /// Инициализация процессов обработки видео.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// Объект уничтожен, операция невозможна.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// Объект уже инициализирован.
        /// </exception>
        public void Initialize ()
        {
            // Throws when already initialized or disposed; a new performance counter is made on
            // each Initialize, so frame counts start again from zero.
            State.IsFalse (IsInitialized, $"{nameof (ProcessUnit)} is already initialized.");
            State.IsNotDisposed (this, IsDisposed);

            _frameBufferPerformanceCounter = new FrameQueuePerformanceCounter();
            // Deinit disposed the event queue; a unit initialized again gets a new one.
            if (_recognizedEventArgsQueue.IsDisposed)
                _recognizedEventArgsQueue = new LimitedConcurrencyEventQueue<DecisionEventArgs> (OnNumberRecognizedFromQueue, 35, 1);
            IsInitialized = true;
        }

        /// <summary>
        /// Деинициализация процессов обработки видео.
        /// </summary>
        /// <remarks> Синхронный метод. </remarks>
        public void Deinit ()
        {
            // The event queue is disposed first so no more recognition events are raised, then the
            // worker is cancelled and buffered frames are dropped.
            _recognizedEventArgsQueue.Dispose ();
            Stop ();
            _frameBuffer.Clear ();
            IsInitialized = false;
        }

        public void Start ()
        {
            // Throws when already started or disposed; clears stale frames, the got-frame signal
            // and the decision helper's state before a new worker begins.
            State.IsFalse (IsStarted, "Already started.");
            State.IsNotDisposed (this, IsDisposed);

            BestAverageStage = ProcessUnitStage.Unknown;
            _ewhGotFrame.Reset ();
            _frameBuffer.Clear ();
            _decisionHelper.Reset ();

            // ABORTS thread
            try
            {
                // A previous worker gets 100 ms to leave after its cancellation; if still alive it
                // is aborted, and _thread is cleared either way.
                if (_thread != null)
                {
                    try
                    {
                        if (_thread.IsAlive)
                        {
                            _thread.Join (100);
                            if (_thread.IsAlive)
                            {
                                _thread.Abort ();
                            }
                        }
                    }
                    finally
                    {
                        _thread = null;
                    }
                }
            }
            catch (Exception ex)
                when (!ex.IsCritical ())
            {
                Log.Warn ("Try to stop bad thread.", ex);
            }

            // Each run gets its own token source, so a cancelled token from the last Stop does not
            // end the new thread.
            _stopCancellationSource?.Dispose ();
            _stopCancellationSource = new CancellationTokenSource ();

            // create threads
            _thread = new Thread (() => ProcThread (_stopCancellationSource.Token))
            {
                IsBackground = true,
                Name = $"ProcessUnitThread [{VideoChannel}]",
            };

            _thread.Start ();
            IsStarted = true;
        }

        public void Stop ()
        {
            // Cancels the worker and clears the queue without waiting for the thread; the join
            // happens on the next Start.
            if (IsStarted)
            {
                if (_thread != null)
                {
                    _stopCancellationSource.Cancel();
                    _frameBuffer.Clear ();
                }

                BestAverageStage = ProcessUnitStage.Unknown;
                IsStarted = false;
                // Goes through the setter, so a suspended unit has its activate event set again
                // and the next Start does not begin suspended.
                IsSuspended = false;
            }
        }

        #endregion

        /// <summary>
        /// Устанавливает состояние наличия движения на маршруте транспортного средства.
        /// </summary>
        public void SetMotionState (bool state)
        {
            // Read by the worker before the next frame it processes.
            _externalMotionFlag = state;
        }

        #region Interface

        /// <summary>
        /// Set in CreateCompositeAlgorithm during construction.
        /// </summary>
        public CorePhasesFactory PhasesFactory { get; private set; }

        /// <summary>
        /// Gets the MotionDetectionAlg instance if applicable. Otherwise it is
        /// <see langword="null"/>.
        /// </summary>
        public MotionDetectionAlg MotionAlgorithm => _compositeAlgorithm.PhasesProvider.MotionDetectionPhase as MotionDetectionAlg;

        /// <summary>
        /// Taken from the composite's phases provider on every read.
        /// </summary>
        public ConvenientAlgorithm ConvenientAlgorithm => _compositeAlgorithm.PhasesProvider.ConvenientAlgorithm;

        public bool IsInitialized { get; private set; }

        public bool IsDisposed { get; private set; }

        private bool _isSuspended;
        public bool IsSuspended
        {
            get { return _isSuspended; }
            set
            {
                // NOTE: отсутствует потокобезопасность, но реализовывать дополнительную синхронизацию
                // нет необходимости, т.к. последствия из-за кратковременного рассинхрона (<100мс)
                // ни на что не повлияют, а вызывать этот метод конкурентно не предполагается.
                if (value != _isSuspended)
                {
                    // Suspending marks the stage NotActive and resets the activate event, which
                    // the worker blocks on; resuming sets it and wakes the worker. Setting the
                    // current value does nothing.
                    if (value)
                    {
                        BestAverageStage = ProcessUnitStage.NotActive;
                        _ewhActivate.Reset ();
                    }
                    else
                    {
                        _ewhActivate.Set ();
                    }

                    _isSuspended = value;
                }
            }
        }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Length, in processed frames, of the window after which BestAverageStage is refreshed
        /// from the worker's calculator.
        /// </summary>
        private const int BestStateRefreshInterval = 10;  // frames
        private int _bestStateRefreshIntervalFrameCount;
        /// <summary>
        /// Gets best status of processing unit.
        /// </summary>
        public ProcessUnitStage BestAverageStage { get; private set; }

        /// <summary>
        /// Gets string representation of best average stage.
        /// </summary>
        public string BestAverageStateAsString
        {
            get
            {
                // Gives the stage text and the number of queued frames as "stage - count"; before
                // Initialize the stage text is that of NotActive.
                var bufCount = _frameBuffer.Count;

                var state = IsInitialized
                    ? BestAverageStage.ToLocalizedString ()
                    : ProcessUnitStage.NotActive.ToLocalizedString ();
                
                return $"{state} - {bufCount}";
            }
        }
        
        /// <summary>
        /// Возвращает количество кадров в буфере на данный момент.
        /// </summary>
        public int BufferedFrameCount
        {
            // Current length of the shared frame queue, read without locking.
            get { return _frameBuffer.Count; }
        }

        /// <summary>
        /// Gets processing unit configuration.
        /// </summary>
        public ProcessUnitConfiguration Configuration
        {
            get;
        }

        /// <summary>
        /// The aggregated performance counters.
        /// </summary>
        public ProcessUnitPerformanceData PerformanceData => new ProcessUnitPerformanceData {
            TotalFrameCount   = _frameBufferPerformanceCounter?.Added   ?? 0,
            LastTotalFrameCount = _frameBufferPerformanceCounter?.LastAdded ?? 0,
            MissingFrameCount = _frameBufferPerformanceCounter?.Missing ?? 0,
            LastMissingFrameCount = _frameBufferPerformanceCounter?.LastMissing ?? 0,
            Fps               = _frameBufferPerformanceCounter?.Fps     ?? 0,
        };

        /// <summary>
        /// Gets video channel the processing unit harnessed to.
        /// </summary>
        public IVideoChannel VideoChannel
        {
            get;
        }

        /// <summary>
        /// Событие обнаружения распознанного номера.
        /// </summary>
        public event EventHandler<DecisionEventArgs> NumberRecognized;
        /// <summary>
        /// Событие изменения признака наличия движения в кадре.
        /// </summary>
        public event EventHandler<MotionDetectedEventArgs> MotionDetected;

        #endregion

        #region Global Composite

        /// <summary>
        /// Creates composite algorithm for use in this processing unit.
        /// </summary>
        /// <param name="parameters">Аргументы инициализации процесса обработки видео.</param>
        /// <param name="requester">Имя канала видео.</param>
        /// <returns>
        /// Экземпляр композиты.
        /// </returns>
        private CompositeAlgorithm CreateCompositeAlgorithm (ProcessUnitInitParameters parameters, string requester)
        {
            // Builds the phases factory from the composite configuration, the model and weights
            // providers and the helper's known-plates algorithm, then asks a factory for a
            // composite named after the requester.
            var modelProvider = parameters.ModelProvider;
            var weightsProvider = parameters.StencilWeightsProvider;
            // Taken from the init parameters' flags and passed to the phases factory.
            var denormalizeToCyrilliccyrillic = parameters.HasFlag (ProcessRfmUnitFlags.DenormalizeToCyrillic);

            // Create all phases instances.
            PhasesFactory = new CorePhasesFactory (Configuration.CompositeConfiguration,
                    denormalizeToCyrilliccyrillic, 
                    modelProvider, weightsProvider, 
                    _decisionHelper.KnownPlatesAlgorithm, null);

            // Create global composite algorithm instance
            return new CompositeAlgorithmFactory (PhasesFactory)
                .CreateAlgorithm (requester);
        }
        #endregion
    }
}
