/*
 * Adapts a VideoChannel to IVideoChannelContext so that features can reach the channel's log,
 * identity, source and state. The context also holds the Matrix and ColorMatrix buffers and the
 * signal callbacks, which are fixed at construction. Most properties read through to the channel
 * on each access, so they reflect its current values. The channel's Started and Stopped events are
 * re-raised with this context as sender until Dispose unhooks them.
 */
using System;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Diagnostics.Logs;
using Dalledor.Imaging;
using Dalledor.IPL.Primitives;
using Dalledor.Video;

namespace Recar2.Core
{
    internal sealed class VideoChannelContext : IVideoChannelContext, IDisposable
    {
        public VideoChannelContext(
            VideoChannel channel,
            Matrix matrix, ColorMatrix colorMatrix,
            Action<SignalLostEventArgs> onSignalLost, Action onSignalReceived)
        {
            Verify.Argument.IsNotNull(channel, nameof(channel));
            Verify.Argument.IsNotNull(matrix, nameof(matrix));
            Verify.Argument.IsNotNull(colorMatrix, nameof(colorMatrix));
            // onSignalReceived is not checked, so OnSignalReceived may be null and callers must
            // allow for that.
            Verify.Argument.IsNotNull(onSignalLost, nameof(onSignalLost));

            _channel = channel;
            Matrix = matrix;
            ColorMatrix = colorMatrix;
            OnSignalLost = onSignalLost;
            OnSignalReceived = onSignalReceived;
            // These subscriptions make the channel hold a reference to this context until Dispose
            // removes them.
            _channel.Started += OnVideoChannelStarted;
            _channel.Stopped += OnVideoChannelStopped;
        }

        #region IVideoChannelContext Members

        public event EventHandler VideoChannelStarted;

        private void OnVideoChannelStarted(object sender, EventArgs e)
        {
            // The sender is replaced by this context; the original event args are passed through
            // unchanged.
            VideoChannelStarted?.Invoke(this, e);
        }

        public event EventHandler VideoChannelStopped;

        private void OnVideoChannelStopped(object sender, EventArgs e)
        {
            VideoChannelStopped?.Invoke(this, e);
        }

        public ILog Log => _channel.Log;

        public int VideoChannelId => _channel.Id;

        public string VideoChannelName => _channel.ChannelName;

        public IVideoSource VideoSource => _channel.VideoSource;

        public bool IsColorImageEnabled => _channel.IsColorImageEnabled;

        public Matrix Matrix { get; }

        public ColorMatrix ColorMatrix { get; }

        public bool IsWorking => _channel.IsWorking;

        public Action<SignalLostEventArgs> OnSignalLost { get; }

        public Action OnSignalReceived { get; }

        #endregion IVideoChannelContext Members

        #region IDisposable Members

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Safe to call repeatedly; only the first call detaches the handlers. Matrix and
        /// ColorMatrix are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                _channel.Started -= OnVideoChannelStarted;
                _channel.Stopped -= OnVideoChannelStopped;
                IsDisposed = true;
            }
        }
        #endregion IDisposable Members

        private readonly VideoChannel _channel;
    }
}
