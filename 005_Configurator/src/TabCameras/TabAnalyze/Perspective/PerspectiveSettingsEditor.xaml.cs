/*
 * Shows live video of one camera channel with two draggable object-height lines laid over a
 * drawing canvas. Dragging writes the lines' positions and heights back into the perspective
 * settings as it happens. When settings arrive, they are turned into canvas coordinates and the
 * lines are rebuilt on the canvas. Every drag-over converts both lines back through SetSettings
 * using the current canvas size. A view model that carries settings draws the lines and starts
 * video on load; without settings, the caller supplies Settings and a channel later. A play/pause
 * button either stops frame reception or recreates the viewer.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
// ReSharper disable StringLiteralTypo
// ReSharper disable CommentTypo

namespace Configurator.TabCameras.TabAnalyze.Perspective
{
    /// <summary>
    /// Панель настройки параметров перспективы
    /// </summary>
    public partial class PerspectiveSettingsEditor : IDisposable
    {
        private static readonly Brush HeightLineStrokeBrush = Brushes.Orange;
        
        /// <summary>
        /// The half-transparent fill keeps the video visible under the height lines.
        /// </summary>
        private static readonly Brush HeightLineFillBrush = new SolidColorBrush
        {
            Color = Colors.Orange,
            Opacity = 0.5
        };

        /// <summary>
        /// Both lines are recreated on each settings change and read together on every drag-over.
        /// </summary>
        private ObjectHeightLine _firstHeightLine;
        private ObjectHeightLine _secondHeightLine;

        /// <summary>
        /// Taken from DataContext on load, or replaced by StartVideo(SecChannel).
        /// </summary>
        private PerspectiveSettingsEditorViewModel _vm;

        private PerspectiveInitialiseSettings _settings;

        #region Окно просмотра

        /// <summary>
        /// Created anew by each StartVideo and hosted in RtViewerBorder; null until video is first
        /// started.
        /// </summary>
        private RtViewer _rtViewer;

        /// <summary>
        /// Флаг, что видео стоит на паузе
        /// </summary>
        private bool _paused;

        /// <summary>
        /// Конструктор панели настройки параметров перспективы
        /// </summary>
        public PerspectiveSettingsEditor()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Runs when the panel unloads; stops the video and releases the viewer.
        /// </summary>
        public void Dispose()
        {
            StopVideo();
            _rtViewer.Dispose();
        }

        /// <summary>
        /// Also used by the play/pause button before restarting. It collapses the viewer area until
        /// StartVideo shows it again.
        /// </summary>
        internal void StopVideo()
        {
            _rtViewer?.ClearViewer();
            _rtViewer?.Dispose();
            RtViewerBorder.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// Событие загрузки панели настройки параметров перспективы
        /// </summary>
        /// <param name="sender">Объект, инициирующий событие (загрузки панели настройки параметров перспективы)</param>
        /// <param name="routedEventArgs">Аргументы события</param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // A DataContext of any other type leaves the panel empty: no lines and no video.
            var vm = DataContext as PerspectiveSettingsEditorViewModel;

            if (vm == null)
                return;

            _vm = vm;
            // The older camera editor's view model holds no channel: it sets Settings and calls StartVideo(SecChannel).
            if (_vm.PerspectiveInitialiseSettings == null)
                return;

            OnSettingsChanged(_vm.PerspectiveInitialiseSettings);

            StartVideo();
        }

        /// <summary>
        /// Событие изменения параметров
        /// </summary>
        /// <param name="perspectiveInitialiseSettings">Новые параметры</param>
        private void OnSettingsChanged(PerspectiveInitialiseSettings perspectiveInitialiseSettings)
        {
            _settings = perspectiveInitialiseSettings;

            // Требуется в случае активации подсветки, при этом меняется вертикальный размер canvas, так как в Grid.RowDefinitions добавляется еще одна строка
            if (Math.Abs(DrawCanvas.ActualHeight) < 0.01)
                InitializeComponent();

            // Before layout, ActualWidth and ActualHeight are 0, so the declared Width and Height
            // stand in.
            var width = DrawCanvas.ActualWidth > 0 ?
                   DrawCanvas.ActualWidth : DrawCanvas.Width;

            var height = DrawCanvas.ActualHeight > 0 ?
                DrawCanvas.ActualHeight : DrawCanvas.Height;

            var size = new Size(width, height);

            Point canvasFirstPoint, canvasSecondPoint;
            double firstHeight, secondHeight;
            
            // The settings give each line's base point and height for the given canvas size.
            _settings.GetScreenCoords(size, out canvasFirstPoint, out firstHeight, out canvasSecondPoint, out secondHeight);
            
            var canvasRect = new Rect(0, 0, width, height);
            _firstHeightLine = new ObjectHeightLine(canvasFirstPoint, firstHeight, canvasRect);
            _secondHeightLine = new ObjectHeightLine(canvasSecondPoint, secondHeight, canvasRect);

            _firstHeightLine.SetParam(canvasFirstPoint, firstHeight, canvasRect);
            _secondHeightLine.SetParam(canvasSecondPoint, secondHeight, canvasRect);

            // Удаление линий из Canvas с сохранением первого ребенка, каковым является _rtViewer
            DrawCanvas.Children.RemoveRange(1, DrawCanvas.Children.Count - 1);
            
            // Lines are added after the clear, so they come after the first child that the clear
            // keeps.
            InitializeHeightLine(_firstHeightLine);
            InitializeHeightLine(_secondHeightLine);
        }

        /// <summary>The settings that the lines show and the drags write (the older camera editor sets them per channel).</summary>
        public PerspectiveInitialiseSettings Settings
        {
            get { return _settings; }
            // Setting this recomputes the lines from the new settings, and drags then write into
            // this same object.
            set { OnSettingsChanged(value); }
        }

        /// <summary>
        /// The older camera editor's form: one editor for the channels it shows in turn; the viewer's reader as
        /// its MdZoneEditor takes it.
        /// </summary>
        internal void StartVideo(SecChannel channel)
        {
            // The previous view model's frame decoding service is carried over (null when there
            // was none). The title is empty, and the perspective settings come from the channel
            // itself.
            _vm = new PerspectiveSettingsEditorViewModel(_vm?.FrameDecodingService, string.Empty, new ChannelAnalyticsSettings(channel),
                TabPlans.PlansEditorForHeatmapKostyl.ChannelsConfigReader, channel.PerspectiveSettings);
            StartVideo();
        }

        private void StartVideo()
        {
            var channelsConfigReader = _vm.ChannelsConfigReader;
            var channelAnalyticsSettings = _vm.ChannelAnalyticsSettings;
            
            RtViewerBorder.Child = null;

            if (_vm == null)
                return;
            
            // The viewer has a fixed size of 640 by 480. BestFit display mode is applied both
            // through the settings and directly on the frame viewer.
            _rtViewer = new RtViewer
            {
                Height = 480,
                Width = 640
            };

            RtViewerBorder.Child = _rtViewer;
            RtViewerBorder.Visibility = Visibility.Visible;

            // The viewer is set up with the config reader and the channel's main-stream rotation
            // mode, then switched to the channel by its Id.
            _rtViewer.Initialize(
                new MainConfiguratorRtViewerInitParams(
                    channelsConfigReader, 
                    channelAnalyticsSettings.ChannelGeneralSettings.MainStreamRotationMode));
            
            var rtViewerSettings = new RtViewerSettings{DisplayMode = ChannelDisplayModes.BestFit};
            _rtViewer.ApplySettings(rtViewerSettings);

            _rtViewer.GoToChannel(channelAnalyticsSettings.ChannelGeneralSettings.Id);
            _rtViewer.VideoFrameViewer.DisplayMode = ChannelDisplayModes.BestFit;
        }

        /// <summary>
        /// Инициализация линии контроля высоты объекта
        /// </summary>
        /// <param name="heightLine">Параметры линии контроля высоты объекта</param>
        private void InitializeHeightLine(ObjectHeightLine heightLine)
        {
            heightLine.Stroke = HeightLineStrokeBrush;
            heightLine.Fill = HeightLineFillBrush;

            DrawCanvas.Children.Add(heightLine);
            // A z-index of 1 places the line above canvas children left at the default of 0.
            Panel.SetZIndex(heightLine, 1);

            heightLine.StrokeThickness = 1;
            heightLine.AllowDrop = true;

            // The drag handlers listen on the editor as a whole, not only on the line.
            DragOver += Canvas_OnDragOver;
            Drop += Canvas_OnDrop;
        }

        private void Canvas_OnMouseDown(object sender, MouseEventArgs e)
        {
        }

        private void Canvas_OnDragOver(object sender, DragEventArgs e)
        {
            // Only drags whose data carries an ObjectHeightLine are handled; any other drag data
            // is ignored.
            var dragging = e.Data.GetData(typeof(ObjectHeightLine)) as ObjectHeightLine;

            if (dragging != null)
            {
                var point = e.GetPosition(DrawCanvas);
                // The dragged line follows the cursor in canvas coordinates. Then both lines,
                // moved or not, are written back, so the settings always describe the pair.
                dragging.ChangeCoords(point);
                dragging.InvalidateVisual();

                var canvasSize = new Size(DrawCanvas.ActualWidth, DrawCanvas.ActualHeight);
                var first = new Point(_firstHeightLine.X, _firstHeightLine.Y);
                var second = new Point(_secondHeightLine.X, _secondHeightLine.Y);

                // ActualWidth and ActualHeight are used here, unlike the fallback in
                // OnSettingsChanged, since the canvas is laid out by the time a drag happens.
                _settings.SetSettings(canvasSize, first, _firstHeightLine.H, second, _secondHeightLine.H);
            }
        }

        private void Canvas_OnDragLeave(object sender, DragEventArgs e)
        {
            var point = e.GetPosition(DrawCanvas);

            // Leave also fires when the cursor crosses into child elements, so a point still
            // inside the canvas bounds is treated as not leaving.
            if (OnCanvas(point))
                return;

            var dragging = e.Data.GetData(typeof(ObjectHeightLine)) as ObjectHeightLine;

            if (dragging != null)
            {
                // Outside the canvas the drag ends for the line, so it stops following the cursor.
                dragging.StopDragging();
                dragging.InvalidateVisual();
            }
        }

        private void Canvas_OnDrop(object sender, DragEventArgs e)
        {
            var dragging = e.Data.GetData(typeof(ObjectHeightLine)) as ObjectHeightLine;

            if (dragging != null)
            {
                // Dropping ends the drag; the settings already hold the last positions written
                // during drag-over.
                dragging.StopDragging();
                dragging.InvalidateVisual();
            }
        }

        private bool OnCanvas(Point position)
        {
            // The bounds are half-open: x runs from 0 up to but not including ActualWidth, and
            // likewise for y. For a 640-wide canvas, x = 640 is outside.
            return position.X >= 0 && position.X < DrawCanvas.ActualWidth
                && position.Y >= 0 && position.Y < DrawCanvas.ActualHeight;
        }

        private void PerspectiveSettingsEditor_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        private void OnPlayPauseButtonClicked(object sender, RoutedEventArgs e)
        {
            // When paused, the viewer is torn down and built again rather than resumed; when
            // playing, only frame reception stops.
            if (_paused)
            {
                StopVideo();
                StartVideo();
            }
            else
            {
                _rtViewer.VideoFrameViewer.StopReceiveFrames();
            }
            
            _paused = !_paused;
        }

        private void OnDrawCanvasGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The Link effect shows a vertical-resize cursor; the event is marked handled whatever
            // the effect.
            if (e.Effects == DragDropEffects.Link)
                Mouse.SetCursor(Cursors.SizeNS);

            e.Handled = true;
        }
    }

    /// <summary>
    /// Carries what the editor needs to show video and edit perspective: the decoding service,
    /// channel analytics settings, config reader and the settings the lines edit. The attribute
    /// links it to PerspectiveSettingsEditor.
    /// </summary>
    [ViewAttribute(typeof(PerspectiveSettingsEditor))]
    internal class PerspectiveSettingsEditorViewModel : ViewModelWithOkCancelOptions
    {
        public PerspectiveSettingsEditorViewModel
            (IFrameDecodingService frameDecodingService, string title, 
                IChannelAnalyticsSettings channelAnalyticsSettings, 
                IChannelsConfigReader channelsConfigReader,
                PerspectiveInitialiseSettings settings)
          :base(title)
        {
            FrameDecodingService = frameDecodingService;
            ChannelAnalyticsSettings = channelAnalyticsSettings;
            ChannelsConfigReader = channelsConfigReader;
            PerspectiveInitialiseSettings = settings;
        }

        /// <summary>The older camera editor's form: the channel and its settings come later (StartVideo(SecChannel), Settings).</summary>
        public PerspectiveSettingsEditorViewModel(IFrameDecodingService frameDecodingService)
            : this(frameDecodingService, string.Empty, null, null, null)
        {
        }

        public IFrameDecodingService FrameDecodingService { get; }

        public IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }
        public IChannelsConfigReader ChannelsConfigReader { get; }
        public PerspectiveInitialiseSettings PerspectiveInitialiseSettings { get; }
    }
}
