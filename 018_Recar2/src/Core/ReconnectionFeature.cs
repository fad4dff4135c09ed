/*
 * Watches a video channel for stalled frames and restarts its video source. OnMatrixUpdated
 * records each frame's timestamp. A watch timer ticking every UpdateMatrixTimeout compares that
 * timestamp with the clock; once frames stop, it raises signal-lost, halts both timers and runs
 * StartReconnect on the thread pool. StartReconnect restarts the source every ReconnectionTimeout
 * until a frame arrives, then raises signal-received and re-arms the timers. A second timer
 * restarts the source every CyclicReconnectionTimeout when cyclic reconnection is on. Channel
 * start and stop events and parameter changes arm and disarm the timers, and ReconnectionIsWorking
 * keeps the two paths from overlapping.
 */
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Verify;
using Dalledor.Storage;
using Dalledor.Diagnostics.Logs;
using Dalledor.Video;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Recar2.Core
{
    /// <summary>
    /// Механизм восстановления потерянного соединения с источником кадров
    /// </summary>
    internal sealed class ReconnectionFeature : IVideoChannelConfigurationFeature, IVideoChannelFeature, IVideoChannelPostProcessFeature, IDisposable
    {
        #region private fields
        /// <summary>
        /// Tick handlers take this with Monitor.TryEnter, so a tick that finds another tick inside
        /// skips its work instead of waiting behind it.
        /// </summary>
        private object TimerSync { get; } = new object();
        #endregion

        #region public Parameters
        public ReconnectionFeatureParameters Parameters
        {
            get { return Configuration.Parameters; }
            set { Configuration.Parameters = value; }
        }
        #endregion

        #region private Props
        private ILog Log { get; }
        private Action<SignalLostEventArgs> OnSignalLost { get; }
        private Action OnSignalReceived { get; }
        private IVideoChannelContext VideoChannelContext { get; }
        private ReconnectiontFeatureConfiguration Configuration { get; }
        private Timer VideoChannelLastFrameWathchTimer { get; }
        private Timer CyclicReconnectTimer { get; }
        /// <summary>
        /// Stays DateTime.MinValue until the first frame is seen; the watch tick ignores the
        /// channel while it does.
        /// </summary>
        private DateTime LastFrameTimestamp { get; set; }
        /// <summary>
        /// Set for the whole of a StartReconnect run; CanReconnect, CanCycleReconnect and
        /// OnParametersChanged check it so no timer is re-armed and no second reconnection starts
        /// mid-run.
        /// </summary>
        private bool ReconnectionIsWorking { get; set; }
        /// <summary>
        /// True when the StartReconnect loop must stop: the source is gone, the channel is not
        /// working, or Reconnection was switched off.
        /// </summary>
        private bool UserCancel => this.VideoChannelContext.VideoSource == null || !this.VideoChannelContext.IsWorking || !Parameters.Reconnection;
        private bool UserCyclicCancel => this.VideoChannelContext.VideoSource == null || !this.VideoChannelContext.IsWorking || !Parameters.CyclicReconnection;
        /// <summary>
        /// Measured against DateTime.Now, so it only makes sense when frame timestamps use the same
        /// local clock. Example: with UpdateMatrixTimeout of 5 s and a last frame 7 s ago,
        /// Difference is 7 s and reconnection is due.
        /// </summary>
        private TimeSpan Difference => DateTime.Now - LastFrameTimestamp;
        #endregion

        #region ctor
        public ReconnectionFeature(IVideoChannelContext videoChannelContext)
        {
            Argument.IsNotNull(videoChannelContext, nameof(videoChannelContext));

            this.VideoChannelContext = videoChannelContext;
            Log = videoChannelContext.Log;
            Configuration = new ReconnectiontFeatureConfiguration();

            // The single-argument Timer constructor creates an idle timer that does not tick until
            // Change is called, so nothing runs before the channel starts or parameters change.
            VideoChannelLastFrameWathchTimer = new Timer(OnVideoChannelLastFrameWatchTimer);
            CyclicReconnectTimer = new Timer(OnReconnectionCyclicTimerTick);

            // Реагируем на изменения в параметрах
            Configuration.ParametersChanged += OnParametersChanged;

            // Устанавливаем обработчики событий VideoChannelContext
            this.VideoChannelContext.VideoChannelStarted += OnVideoChannelStarted;
            this.VideoChannelContext.VideoChannelStopped += OnVideoChannelStopped;

            // События
            OnSignalLost = videoChannelContext.OnSignalLost;
            OnSignalReceived = videoChannelContext.OnSignalReceived;
        }
        #endregion

        #region private: Utilities
        private bool CanReconnect() => Parameters.Reconnection && this.VideoChannelContext.IsWorking && this.VideoChannelContext.VideoSource != null && !ReconnectionIsWorking;
        private bool CanCycleReconnect() => Parameters.CyclicReconnection && this.VideoChannelContext.IsWorking && this.VideoChannelContext.VideoSource != null && !ReconnectionIsWorking;
        #endregion

        #region private: Service
        private void SetVideoChannelLastFrameWathchTimerState(VideoChannelLastFrameWathchTimerState state)
        {
            switch (state)
            {
                // Due time equals the period, so the first check comes one full timeout after
                // arming.
                case VideoChannelLastFrameWathchTimerState.On: VideoChannelLastFrameWathchTimer.Change(Parameters.UpdateMatrixTimeout, Parameters.UpdateMatrixTimeout); break;
                case VideoChannelLastFrameWathchTimerState.Off: VideoChannelLastFrameWathchTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan); break;
            }
        }

        private void SetCyclicReconnectTimerState(CyclicReconnectTimerState state)
        {
            switch (state)
            {
                case CyclicReconnectTimerState.On: CyclicReconnectTimer.Change(Parameters.CyclicReconnectionTimeout, Parameters.CyclicReconnectionTimeout); break;
                case CyclicReconnectTimerState.Off: CyclicReconnectTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan); break;
            }
        }

        private async void StartReconnect(object state)
        {
            // Set first so that parameter changes and tick handlers leave the timers alone during
            // the run.
            ReconnectionIsWorking = true;
            
            // Если переподключение началось, то процедура будет выполняться до тех пор, пока соединение не будет полностью отстановлено
            while(Difference > Parameters.UpdateMatrixTimeout)
            {
                // Checked on each pass, so switching Reconnection off, stopping the channel or
                // disposing ends the loop at the next wake-up.
                if (UserCancel || IsDisposed) break;
                Reconnect();
                // With a ReconnectionTimeout of 3 s, a source that stays silent is restarted about
                // every 3 s plus the time Reconnect itself takes.
                await Task.Delay(Parameters.ReconnectionTimeout).ConfigureAwait(false);
            }

            // Соединение не оборвется, если появился в наличии кадр
            if (!IsDisposed && VideoChannelContext.VideoSource != null && VideoChannelContext.VideoSource.State != VideoSourceState.Closed && Difference < Parameters.UpdateMatrixTimeout)
            {
                // Reached only when a fresh frame arrived and the source is still open. If the
                // loop ended by cancellation, no signal-received event is raised and the timers
                // stay off until the channel starts again or parameters change.
                PublishSignalReceivedEvent();
                SetVideoChannelLastFrameWathchTimerState(VideoChannelLastFrameWathchTimerState.On);
                if (Parameters.CyclicReconnection)
                    SetCyclicReconnectTimerState(CyclicReconnectTimerState.On);
            }
            ReconnectionIsWorking = false;
        }

        private void CyclicReconnect(object state)
        {
            // Unlike the watch path, this restarts the source whether or not frames are arriving.
            if (!UserCyclicCancel && !IsDisposed)
            {
                Log.Info($"{VideoChannelContext.VideoChannelName}: Reconnection began");
                Reconnect();
            }
        }

        private void Reconnect()
        {
            Verify.State.IsNotDisposed(this, IsDisposed);

            try
            {
                IVideoSource videoSource = VideoChannelContext.VideoSource;
                // States other than Closed, Stopped and Started lead to no action, leaving the
                // next tick or loop pass to try again.
                switch (videoSource.State)
                {
                    case VideoSourceState.Closed:
                        // Open & start only if Closed
                        videoSource.Open();
                        videoSource.Start();
                        break;
                    case VideoSourceState.Stopped:
                    case VideoSourceState.Started:
                        // Stop, close and reopen only if Stopped or Started
                        videoSource.Stop();
                        videoSource.Close();
                        videoSource.Open();
                        videoSource.Start();
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so the reconnection loop keeps retrying.
                Log.Warn("Reconnect fail.", e);
            }
        }

        /// <summary>
        /// Оповестить о потере сигнала
        /// </summary>
        private void PublishSignalLostEvent()
        {
            try
            {
                // Handler exceptions for which IsCritical is false are logged rather than thrown,
                // because this runs on a timer or pool thread.
                OnSignalLost?.Invoke(new SignalLostEventArgs(LastFrameTimestamp));
            }
            catch (Exception exception) when (!(exception.IsCritical()))
            {
                Log.Error($"{nameof(ReconnectionFeature)}.{nameof(OnSignalLost)}() failed.", exception);
            }
        }

        /// <summary>
        /// Оповестить о появлении сигнала
        /// </summary>
        private void PublishSignalReceivedEvent()
        {
            try
            {
                OnSignalReceived?.Invoke();
            }
            catch (Exception exception) when (!(exception.IsCritical()))
            {
                Log.Error($"{nameof(ReconnectionFeature)}.{nameof(PublishSignalReceivedEvent)}() failed.", exception);
            }
        }
        #endregion

        #region private: Handlers
        private void OnParametersChanged(object sender, EventArgs e)
        {
            // While StartReconnect runs, enabled timers are left off because the run re-arms them
            // when a frame returns; switching a feature off disarms its timer at once.
            if (Parameters.CyclicReconnection && !ReconnectionIsWorking)
            {
                CyclicReconnectTimer.Change(Parameters.CyclicReconnectionTimeout, Parameters.CyclicReconnectionTimeout);
            }
            else if (!Parameters.CyclicReconnection)
            {
                SetCyclicReconnectTimerState(CyclicReconnectTimerState.Off);
            }
                
            if (Parameters.Reconnection && !ReconnectionIsWorking)
            {
                // Arming here does not check whether the channel is working; the tick handlers
                // check that through CanReconnect and CanCycleReconnect.
                VideoChannelLastFrameWathchTimer.Change(Parameters.UpdateMatrixTimeout, Parameters.UpdateMatrixTimeout);
            }
            else if (!Parameters.Reconnection)
            {
                SetVideoChannelLastFrameWathchTimerState(VideoChannelLastFrameWathchTimerState.Off);
            }
        }

        private void OnVideoChannelStarted(object sender, EventArgs e)
        {
            if (Parameters.Reconnection)
            {
                SetVideoChannelLastFrameWathchTimerState(VideoChannelLastFrameWathchTimerState.On);
            }
            if (Parameters.CyclicReconnection)
            {
                SetCyclicReconnectTimerState(CyclicReconnectTimerState.On);
            }
        }

        private void OnVideoChannelStopped(object sender, EventArgs e)
        {
            SetVideoChannelLastFrameWathchTimerState(VideoChannelLastFrameWathchTimerState.Off);
            SetCyclicReconnectTimerState(CyclicReconnectTimerState.Off);
        }

        private void OnVideoChannelLastFrameWatchTimer(object state)
        {
            // No check runs before the first frame arrives or after disposal.
            if (!IsDisposed && LastFrameTimestamp != DateTime.MinValue && Monitor.TryEnter(TimerSync))
            {
                try
                { 
                    if (Difference > Parameters.UpdateMatrixTimeout && CanReconnect())
                    {
                        PublishSignalLostEvent();
                        // Both timers are turned off before the work is queued, so no later tick
                        // starts a second run while the first is pending.
                        SetCyclicReconnectTimerState(CyclicReconnectTimerState.Off);
                        SetVideoChannelLastFrameWathchTimerState(VideoChannelLastFrameWathchTimerState.Off);

                        ThreadPool.QueueUserWorkItem(StartReconnect);
                    }
                }
                finally
                {
                    Monitor.Exit(TimerSync);
                }
            }
        }

        private void OnReconnectionCyclicTimerTick(object state)
        {
            // The cyclic restart runs on the thread pool, so the lock is held only for the
            // CanCycleReconnect check.
            if (!IsDisposed && Parameters.CyclicReconnection && Monitor.TryEnter(TimerSync))
            {
                try
                {
                    if (CanCycleReconnect())
                    {
                        ThreadPool.QueueUserWorkItem(CyclicReconnect);
                    }
                }
                finally
                {
                    Monitor.Exit(TimerSync);
                }
            }
        }
        #endregion

        #region private: Enums
        private enum CyclicReconnectTimerState
        {
            On,
            Off
        }

        private enum VideoChannelLastFrameWathchTimerState
        {
            On,
            Off
        }
        #endregion

        #region IVideoChannelFeature
        public string Name => "ReconnectionFeature";

        #region IVideoChannelConfigurationFeature

        public void Load(IObjectStorageReader reader)
        {
            Configuration.Load(reader);
        }

        public void Save(IObjectStorageWriter writer)
        {
            Configuration.Save(writer);
        }

        public void SetDefaults()
        {
            Configuration.SetDefaults();
        }
        #endregion

        #region IVideoChannelPostProcessFeature
        public void OnMatrixUpdated(MatrixUpdatedEventArgs e)
        {
            // The only writer of LastFrameTimestamp; each frame pushes back the stall deadline.
            LastFrameTimestamp = e.TimeStamp;
        }
        #endregion
        #endregion

        #region IDisposable Support
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            // Only the first call acts; later calls do nothing.
            if (!IsDisposed)
            {
                // Снимаем обработчики событий VideoChannelContext
                VideoChannelContext.VideoChannelStarted -= OnVideoChannelStarted;
                VideoChannelContext.VideoChannelStopped -= OnVideoChannelStopped;

                CyclicReconnectTimer.Dispose();
                // Timer callbacks and the reconnection loop check this flag and stop working once
                // it is set.
                IsDisposed = true;
            }
        }
        #endregion
    }
}
