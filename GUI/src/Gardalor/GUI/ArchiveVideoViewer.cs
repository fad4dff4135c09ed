using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.GUI
{
    /// <summary>
    /// Shows a channel's archive frame nearest to a time, with the plug-ins' visualisers over it in archive mode: it hands
    /// them the events of a type at that time, which they draw on the frame. Frames and events come from the archive
    /// reader of the client's tool set (PluginManager.ClientToolSet); the visualisers are the ones the plug-ins registered.
    /// </summary>
    public class ArchiveVideoViewer : UserControl, IDrawingPanel, IPluginArchiveViewer, IPluginVisualizerSet
    {
        private readonly Grid _surface = new Grid { Width = 640, Height = 480 };
        private readonly Image _picture = new Image { Stretch = Stretch.Fill };
        private readonly VisualsHost _visuals = new VisualsHost();
        private readonly Canvas _controls = new Canvas();
        private readonly PluginVisualizerParams _visualizeParams = new PluginVisualizerParams();
        private readonly List<PluginVisualiser> _visualisers = new List<PluginVisualiser>();

        private DateTime _searchTime;
        private DateTime? _frameTime;
        private Guid? _eventTypeAfterFrame;
        private DateTime _eventTimeAfterFrame;

        public ArchiveVideoViewer()
        {
            Background = Brushes.Black;
            _surface.Children.Add(_picture);
            _surface.Children.Add(_visuals);
            _surface.Children.Add(_controls);
            Content = new Viewbox { Child = _surface, Stretch = Stretch.Uniform };
        }

        public Guid ChannelId { get; private set; }

        public event Action<bool> SelectionChanged;
        public event Action ArchiveFrameVisualized;

        /// <summary>The frame's size in pixels, the units that the visualisers draw in.</summary>
        public double PanelWidth => _surface.Width;
        public double PanelHeight => _surface.Height;

        IDrawingPanel IPluginVisualizerSet.DrawingPanel => this;
        Canvas IPluginVisualizerSet.ControlsContainer => _controls;
        PluginVisualizerParams IPluginVisualizerSet.VisualizeParams => _visualizeParams;

        public void AddVisual(Visual visual)
        {
            _visuals.Add(visual);
        }

        public void ClearVisual()
        {
            _visuals.Clear();
        }

        public FrameworkElement GetDrawSurface()
        {
            return _surface;
        }

        /// <summary>Shows the channel (its visualisers made anew when it changes) at the frame nearest to the time.</summary>
        public void SwitchToChannel(Guid channelId, DateTime time)
        {
            if (channelId != ChannelId)
            {
                ReleaseVisualisers();
                ChannelId = channelId;
                CreateVisualisers();
            }
            FindNearestVideoFrame(time);
        }

        public void GoToChannel(Guid newChannelId, DateTime findTime)
        {
            SwitchToChannel(newChannelId, findTime);
        }

        public void FindFrameNearestToTime(DateTime findTime)
        {
            FindNearestVideoFrame(findTime);
        }

        /// <summary>Reads the channel's archive frame nearest to the time and shows it; a later search replaces this one.</summary>
        public async void FindNearestVideoFrame(DateTime time)
        {
            _searchTime = time;
            _frameTime = null;
            var reader = PluginManager.Instance.ClientToolSet?.ArchiveEventsReader;
            if (reader == null)
                return;
            var channelId = ChannelId;
            try
            {
                var frame = await Task.Run(() =>
                {
                    if (!reader.FindVideoFrameNearest(channelId, time, out int width, out int height, out int stride, out int format,
                            out byte[] bytes, out DateTime? frameTime) || bytes == null)
                        return null;
                    var bitmap = BitmapSource.Create(width, height, 96, 96, format == 32 ? PixelFormats.Bgr32 : PixelFormats.Bgr24, null, bytes, stride);
                    bitmap.Freeze();
                    return Tuple.Create(bitmap, frameTime ?? time);
                });
                if (frame == null || channelId != ChannelId || time != _searchTime)
                    return;
                _picture.Source = frame.Item1;
                _surface.Width = frame.Item1.PixelWidth;
                _surface.Height = frame.Item1.PixelHeight;
                _frameTime = frame.Item2;
                ArchiveFrameVisualized?.Invoke();
                if (_eventTypeAfterFrame != null)
                {
                    var eventType = _eventTypeAfterFrame.Value;
                    _eventTypeAfterFrame = null;
                    VisualizeEventImmidiate(eventType, _eventTimeAfterFrame);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "ArchiveVideoViewer: reading the archive frame");
            }
        }

        /// <summary>True while the frame shown is the one found for that time, so an event of that time belongs on it.</summary>
        public bool IsNeedVisualizeEvent(DateTime eventTime)
        {
            return _frameTime != null && _searchTime == eventTime;
        }

        public void VisualizeEvent(Guid eventTypeId, DateTime eventTime)
        {
            VisualizeEventImmidiate(eventTypeId, eventTime);
        }

        /// <summary>Hands the visualisers the channel's archived events of that type at that time.</summary>
        public async void VisualizeEventImmidiate(Guid eventTypeId, DateTime eventTime)
        {
            var reader = PluginManager.Instance.ClientToolSet?.ArchiveEventsReader;
            if (reader == null)
                return;
            var channelId = ChannelId;
            try
            {
                var found = await Task.Run(() => reader.FindSpecialEvents(new SpecialEventsSearchParams(
                    SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { channelId }), eventTypeId, SelectedItems<EventCategories>.CreateAll(),
                    eventTime, eventTime, true, 0, 100, null, null)));
                if (channelId != ChannelId)
                    return;
                foreach (var archiveEvent in (found?.Events ?? new IArchiveEvent[0]).Where(e => e.RawEvent != null))
                    foreach (var visualiser in _visualisers)
                        visualiser.ProcessEvent(channelId, archiveEvent.RawEvent, archiveEvent.EventCategory == EventCategories.Alarm);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "ArchiveVideoViewer: reading the archive events");
            }
        }

        /// <summary>Hands the visualisers the events of that type at that time once the next frame is shown.</summary>
        public void VisualizeEventAfterFrameCame(Guid eventTypeId, DateTime eventTime)
        {
            _eventTypeAfterFrame = eventTypeId;
            _eventTimeAfterFrame = eventTime;
        }

        /// <summary>Shows or hides what the visualisers draw over the frame.</summary>
        public void ShowSelectedElements(bool show)
        {
            _visuals.Visibility = _controls.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        public void Dispose()
        {
            ReleaseVisualisers();
            _eventTypeAfterFrame = null;
        }

        /// <summary>One of each visualiser that the plug-ins registered, in archive mode, for the analyst that it serves.</summary>
        private void CreateVisualisers()
        {
            foreach (var registered in PluginManager.Instance.RtVisualizers.Where(r => typeof(PluginVisualiser).IsAssignableFrom(r.Key)))
            {
                try
                {
                    var visualiser = (PluginVisualiser)Activator.CreateInstance(registered.Key, registered.Value.FirstOrDefault());
                    visualiser.ArchiveMode = true;
                    visualiser.Initialize(ChannelId, PluginManager.Instance.ClientToolSet, this);
                    _visualisers.Add(visualiser);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "ArchiveVideoViewer: creating the visualiser " + registered.Key);
                }
            }
        }

        private void ReleaseVisualisers()
        {
            foreach (var visualiser in _visualisers)
                visualiser.Release();
            _visualisers.Clear();
            _visuals.Clear();
            _controls.Children.Clear();
        }

        /// <summary>The layer that holds the visualisers' visuals over the frame.</summary>
        private sealed class VisualsHost : FrameworkElement
        {
            private readonly VisualCollection _children;

            public VisualsHost()
            {
                _children = new VisualCollection(this);
                IsHitTestVisible = false;
            }

            public void Add(Visual visual)
            {
                _children.Add(visual);
            }

            public void Clear()
            {
                _children.Clear();
            }

            protected override int VisualChildrenCount => _children.Count;

            protected override Visual GetVisualChild(int index)
            {
                return _children[index];
            }
        }
    }
}
