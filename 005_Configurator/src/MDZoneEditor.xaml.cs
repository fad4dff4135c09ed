/*
 * Lets the user paint a 40 by 30 motion-detection zone mask over a live channel preview and set a
 * minimum object size. The mask lives in the MDZoneDef taken from DataContext, one byte per cell.
 * A grid of yellow rectangles on MapCanvas mirrors it, and each rectangle is visible only where
 * its byte is 1. StartVideo builds the viewer and calls CalculateViewerSize, which sizes the cells
 * from the fixed 320 by 240 view and lays out the grid. The mouse handlers then set cells to 1
 * with the left button and to 0 with the right. SetSecChannel or StartVideo must run before the
 * minimum-size dialog, which reads the channel id.
 */
using System;
using Gardalor.Config;
using Gardalor.GUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using GUISDK.Plugins;
using RegionSelector = GUISDK.Plugins.RegionSelector;
using Gardalor;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for MdZoneEditor.xaml
    /// </summary>
    public partial class MdZoneEditor : UserControl, IDisposable
    {
        #region Константы
        /// <summary>
        /// Grid size of the mask in cells; every map array is indexed [row, column], so it is
        /// allocated as [ZoneHeight, ZoneWidth].
        /// </summary>
        private const int ZoneWidth = 40;
        private const int ZoneHeight = 30;
        #endregion

        #region Поля
        /// <summary>
        /// Size of one cell in pixels, zero until UpdateVisualMap or CalculateViewerSize runs;
        /// RefreshBit does nothing while either is zero. With the 320 by 240 view both become 8.
        /// </summary>
        private double _bitWidth, _bitHeight;
        /// <summary>
        /// View size used both for the viewer and for cell sizing; nothing in this class changes
        /// it.
        /// </summary>
        private int _width = 320, _height = 240;
        private MDZoneDef _zone;
        /// <summary>
        /// One rectangle per mask cell, created once and indexed like the mask, [row, column].
        /// </summary>
        private readonly Rectangle[,] _rectangleMap;
        /// <summary>
        /// Which button is painting: left writes 1, right writes 0; a button-down sets one flag and
        /// clears the other.
        /// </summary>
        private bool _isDrawing, _isErasing;
        private RtViewer _rtViewer;
        private SecChannel _chDef;
        #endregion

        #region Свойства
        /// <summary>
        /// Source of decoded frames; while it is null StartVideo shows no viewer.
        /// </summary>
        public static readonly DependencyProperty FrameDecodingServiceProperty =
            DependencyProperty.Register("FrameDecodingService", typeof(IFrameDecodingService), typeof(MdZoneEditor),
                                        new PropertyMetadata(null));

        public IFrameDecodingService FrameDecodingService
        {
            get { return (IFrameDecodingService)GetValue(FrameDecodingServiceProperty); }
            set { SetValue(FrameDecodingServiceProperty, value); }
        }
        #endregion

        #region Конструктор
        public MdZoneEditor()
        {
            this.InitializeComponent();
            _rectangleMap = new Rectangle[ZoneHeight, ZoneWidth];
            for (int i = 0; i < ZoneWidth; i++)
                for (int j = 0; j < ZoneHeight; j++)
                {
                    // Each cell starts hidden and becomes visible only when its mask byte is 1.
                    var r = new Rectangle
                                {
                                    Visibility = Visibility.Collapsed,
                                    Stroke = Brushes.Yellow,
                                    StrokeThickness = 1,
                                    Fill = Brushes.Transparent
                                };
                    _rectangleMap[j, i] = r;
                    MapCanvas.Children.Add(r);
                }

            // Draws the current mask once the control is loaded, creating an empty mask if none
            // was supplied.
            this.Loaded += (a, b) => this.UpdateVisualMap();
        }
        #endregion

        /// <summary>
        /// Stores the channel for the minimum-size dialog without starting video.
        /// </summary>
        public void SetSecChannel(SecChannel chDef)
        {
            _chDef = chDef;
        }
        
        public void StartVideo(SecChannel chDef)
        {
            _chDef = chDef;
            // Any earlier viewer is cleared and disposed before a new one is made, so repeated
            // calls leave a single viewer in the border.
            this._rtViewer?.ClearViewer();
            this._rtViewer?.Dispose();
            this._rtViewer = null;
            RtViewerBorder.Child = null;
            if (this.FrameDecodingService == null)
            {
                return;
            }

            // The viewer gets the same 320 by 240 size the cell grid is computed from, so cells
            // line up with the picture.
            this._rtViewer = new RtViewer { Height = _height, Width = _width };
            this.RtViewerBorder.Child = this._rtViewer;
            this.RtViewerBorder.Visibility = Visibility.Visible;

            TabCameras.MainConfiguratorRtViewerInitParams initParams =
                new TabCameras.MainConfiguratorRtViewerInitParams(TabPlans.PlansEditorForHeatmapKostyl.ChannelsConfigReader, chDef.MainStreamRotationMode);
            _rtViewer.Initialize(initParams);

            var settings = new RtViewerSettings { DisplayMode = ChannelDisplayModes.ShowMini };
            this._rtViewer.ApplySettings(settings);
            this._rtViewer.GoToChannel(chDef.Id);
            // Places the rectangles over the new viewer and refreshes their visibility.
            this.CalculateViewerSize();
        }

        public void StopVideo()
        {
            this._rtViewer?.ClearViewer();
            this._rtViewer?.Dispose();
            this.RtViewerBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows or hides the rectangle at column x, row y to match the mask byte; skipped until
        /// cell sizes are known.
        /// </summary>
        private void RefreshBit(int x, int y)
        {
            if (_bitWidth > 0 && _bitHeight > 0)
            {
                _rectangleMap[y, x].Visibility = _zone.Map[y, x] == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Positions are taken relative to RtViewerBorder, the same origin the cell grid is laid
        /// out from.
        /// </summary>
        private Point GetRelativePositionForZoneDrawing(MouseEventArgs e)
        {
            return e.GetPosition(RtViewerBorder);
        }

        private void viewer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDrawing = true;
            _isErasing = false;
            DrawByBrush(this.GetRelativePositionForZoneDrawing(e));
        }

        private void viewer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDrawing = false;
        }

        private void viewer_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isErasing = true;
            _isDrawing = false;
            DrawByBrush(this.GetRelativePositionForZoneDrawing(e));
        }

        private void viewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isErasing = false;
        }

        private void DrawByBrush(Point p)
        {
            // If cell sizes are not computed yet, UpdateVisualMap computes them so the divisions
            // below have a nonzero divisor.
            if (_bitWidth < 1 || _bitHeight < 1)
            {
                UpdateVisualMap();
            }
            int size = (int)SlBrushSize.Value;
            // Top-left cell of a size-by-size square centred on the pointer. Example: 8-pixel
            // cells, size 3, pointer at (100, 50): i0 = floor(12.5 - 1.5) = 11, j0 = floor(6.25 -
            // 1.5) = 4, so columns 11 to 13 and rows 4 to 6 are painted.
            int i0 = (int)Math.Floor(p.X / _bitWidth - size * 0.5);
            int j0 = (int)Math.Floor(p.Y / _bitHeight - size * 0.5);
            // The left-button flag writes 1; otherwise the brush writes 0.
            byte newBitValue = (byte)(_isDrawing ? 1 : 0);

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    // Cells of the square outside the 40 by 30 grid are skipped, so a brush at the
                    // edge paints only its inside part.
                    if (i0 + i < 0 || i0 + i >= ZoneWidth || j0 + j < 0 || j0 + j >= ZoneHeight)
                    {
                        continue;
                    }
                    // A mask is created on first write if none exists yet.
                    if (_zone == null)
                    {
                        this._zone = new MDZoneDef { Map = new byte[ZoneHeight, ZoneWidth] };
                    }

                    _zone.Map[j0 + j, i0 + i] = newBitValue;
                    this.RefreshBit(i0 + i, j0 + j);
                }
            }
        }

        private void viewer_MouseMove(object sender, MouseEventArgs e)
        {
            // Flags are cleared once their button is no longer held, so a release this control did
            // not receive still stops painting.
            if (e.RightButton != MouseButtonState.Pressed)
                _isErasing = false;
            if (e.LeftButton != MouseButtonState.Pressed)
                _isDrawing = false;
            if (_isDrawing || _isErasing)
            {
                DrawByBrush(this.GetRelativePositionForZoneDrawing(e));
            }
        }

        /// <summary>
        /// Sets every cell of the existing mask to value and redraws it; _zone must already be set.
        /// </summary>
        private void FillMap(byte value)
        {
            for (int i = 0; i < ZoneWidth; i++)
                for (int j = 0; j < ZoneHeight; j++)
                {
                    _zone.Map[j, i] = value;
                    this.RefreshBit(i, j);
                }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is MDZoneDef)
            {
                _zone = e.NewValue as MDZoneDef;
                // A mask whose stored size is not 40 by 30 is replaced by a full-size map with
                // every cell set to 1, so the whole frame is selected.
                if (_zone.MapWidth != ZoneWidth || _zone.MapHeight != ZoneHeight)
                {
                    this._zone.Map = new byte[ZoneHeight, ZoneWidth];
                    this.FillMap(1);
                }
                else
                    this.UpdateVisualMap();
            }
        }

        /// <summary>
        /// Recomputes cell sizes and redraws each rectangle from the mask, iterating over the
        /// mask's own MapWidth and MapHeight.
        /// </summary>
        private void UpdateVisualMap()
        {
            if (_zone == null)
            {
                this._zone = new MDZoneDef { Map = new byte[ZoneHeight, ZoneWidth] };
            }
            _bitWidth = _width / (double)(ZoneWidth);
            _bitHeight = _height / (double)(ZoneHeight);
            for (int i = 0; i < _zone.MapWidth; i++)
                for (int j = 0; j < _zone.MapHeight; j++)
                {
                    this.RefreshBit(i, j);
                }
        }

        private void viewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.CalculateViewerSize();
        }

        /// <summary>
        /// Computes cell size, then places each rectangle inside its cell with a 2-pixel margin on
        /// every side. Example: with 8-pixel cells, column 3, row 1 gets a 4 by 4 rectangle at left
        /// 26, top 10.
        /// </summary>
        private void CalculateViewerSize()
        {
            _bitWidth = _width / (double)(ZoneWidth);
            _bitHeight = _height / (double)(ZoneHeight);
            // Stops when cells would be almost zero in size, leaving the layout unchanged.
            if (Math.Abs(_bitHeight) < 0.01 || Math.Abs(_bitWidth) < 0.01)
            {
                return;
            }

            for (int i = 0; i < ZoneWidth; i++)
                for (int j = 0; j < ZoneHeight; j++)
                {
                    int margin = 2;
                    var r = _rectangleMap[j, i];
                    r.Width = _bitWidth - 2 * margin;
                    r.Height = _bitHeight - 2 * margin;
                    Canvas.SetTop(r, j * _bitHeight + margin);
                    Canvas.SetLeft(r, i * _bitWidth + margin);
                }

            this.UpdateVisualMap();
        }

        private void viewer_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void viewer_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void bFillAll_Click(object sender, RoutedEventArgs e)
        {
            this.FillMap(1);
        }

        private void bClear_Click(object sender, RoutedEventArgs e)
        {
            this.FillMap(0);
        }

        /// <summary>
        /// Disposes only the live viewer; the mask is left as it is.
        /// </summary>
        public void Dispose()
        {
            this._rtViewer?.Dispose();
        }
        
        private void bSetupMdObjMinSize_Click(object sender, RoutedEventArgs e)
        {
            using (RegionSelector selector = new RegionSelector())
            {
                if (_zone == null)
                {
                    this._zone = new MDZoneDef { Map = new byte[ZoneHeight, ZoneWidth] };
                }
                // The minimum object size is relative to the frame, 0 to 1, and the starting
                // selection is that size centred on 0.5, 0.5. Example: MinObjWidth 0.2 gives left
                // 0.4, width 0.2.
                var init = new Rect(0.5 - _zone.MinObjWidth / 2f, 0.5 - _zone.MinObjHeight / 2f, this._zone.MinObjWidth, this._zone.MinObjHeight);
                // Reads _chDef, so SetSecChannel or StartVideo must have run; the selector is
                // initialised with a 640 by 480 size.
                selector.Initialize(this._chDef.Id, 640, 480, init, this._chDef.MainStreamRotationMode);

                DialogWindow dialog = new DialogWindow(this, Localization.Strings.Configurator.MDZoneEditor.MinimalObjectSizeDialogTitle, selector);
                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult == true)
                {
                    // Only on OK: each side is capped at 0.5 and rounded to two decimals, so 0.637
                    // becomes 0.5 and 0.234 becomes 0.23. The results go to the sliders, not
                    // straight into _zone.
                    this.SlMinMOwidth.Value = Math.Round(Math.Min(selector.RelativeRect.Width, 0.5), 2);
                    this.SlMinMOheight.Value = Math.Round(Math.Min(selector.RelativeRect.Height, 0.5), 2);
                }
            }
        }
        
    }
}
