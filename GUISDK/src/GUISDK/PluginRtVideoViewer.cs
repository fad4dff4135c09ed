using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GUISDK
{
    /// <summary>
    /// The live video of one channel in a plug-in's window (settings dialogs, zone and line editors). The picture fills the
    /// control, so what is drawn over it in fractions of the control's size lands on the same place of the picture.
    /// </summary>
    public class PluginRtVideoViewer : UserControl
    {
        private readonly Image _picture = new Image { Stretch = Stretch.Fill };
        private IDisposable _playing;

        /// <summary>
        /// The client's live video, set by the client's video runtime at its start: given a channel and a handler, it passes
        /// the channel's decoded pictures (frozen, from any thread) to the handler until the object it returns is disposed.
        /// While it is not set, the viewers stay black.
        /// </summary>
        public static Func<Guid, Action<BitmapSource>, IDisposable> LiveFrames { get; set; }

        public PluginRtVideoViewer()
        {
            Background = Brushes.Black;
            Content = _picture;
            // A tab or a collapsed panel unloads the viewer: it stops, and plays its channel again when shown.
            Unloaded += (s, e) => Stop();
            Loaded += (s, e) =>
            {
                if (_playing == null && ChannelId != Guid.Empty)
                    Play(ChannelId);
            };
        }

        /// <summary>The channel shown, Guid.Empty before Play.</summary>
        public Guid ChannelId { get; private set; }

        /// <summary>Shows the channel's live video in place of what was shown.</summary>
        public void Play(Guid channelId)
        {
            Stop();
            ChannelId = channelId;
            _playing = LiveFrames?.Invoke(channelId, frame => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_playing != null && ChannelId == channelId)
                    _picture.Source = frame;
            })));
        }

        public void Stop()
        {
            _playing?.Dispose();
            _playing = null;
        }
    }
}
