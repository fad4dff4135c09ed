/*
 * Draws a scrollable, zoomable time axis in a WPF control, with hour and date markers, merged bars
 * for archive fragments, a hover pointer and a current-time cursor. The visible range is kept in
 * `_fromTime`/`_toTime` in local time, and every pixel position comes from a linear map between
 * that range and the drawing panel's length. Dragging, wheel zoom and `SetBoundTimes` change the
 * range; the control then redraws through `DrawElements` and asks the host for more fragments
 * through `UpdateBuonds`. The host answers with `SetFragments`, which merges new fragments, clears
 * the pending-request flag and repeats a deferred request if one arrived meanwhile. A click
 * without dragging raises `TimeSelected` with the clicked moment in UTC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SolveTro;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextBlock = System.Windows.Controls.TextBlock;

namespace CameraView.Controls.TimeLine
{
    public class TimeSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Set from the clicked position and converted to UTC before the event is raised.
        /// </summary>
        public DateTime SelectedTime;
    }

    public class UpdateBoundsEventArgs : EventArgs
    {
        /// <summary>
        /// Both bounds are sent in UTC and widened by a tenth of the visible range on each side, so
        /// fragments are fetched a little beyond what is on screen.
        /// </summary>
        public DateTime FromTime;
        public DateTime ToTime;
    }

    public partial class TimeLine : UserControl
    {
        public event TimeSelectedEventHandler TimeSelected;
        /// <summary>
        /// Raised at most once at a time: further requests are deferred until the host calls
        /// `SetFragments`.
        /// </summary>
        public event UpdateBoundsEventHandler UpdateBuonds;

        private const int MarkersWidth = 75;
        /// <summary>
        /// Shared by the marker lines and labels.
        /// </summary>
        private readonly Brush _whiteBrush = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Taken from the application resource; the `as` cast leaves it null if the resource is not
        /// a `SolidColorBrush`.
        /// </summary>
        private readonly SolidColorBrush _rectangleBrush;
        /// <summary>
        /// Both bounds are stored in local time; fragment times are converted with `ToLocalTime`
        /// before being compared with them.
        /// </summary>
        private DateTime _fromTime;
        private DateTime _toTime;
        /// <summary>
        /// Kept free of duplicate Ids and sorted, because `RequestUpdateFragments` reads only the
        /// first and last entries to judge coverage.
        /// </summary>
        private readonly List<ArchiveFragment> _archiveFragments = new List<ArchiveFragment>();
        private bool _isVertical = true;
        /// <summary>
        /// Recomputed on resize so the 75-pixel marker column sits against the panel's right edge.
        /// </summary>
        private double _markersLeftMargin = -50;
        /// <summary>
        /// True from sending `UpdateBuonds` until `SetFragments` is called; requests made meanwhile
        /// only set `_needUpdateFragmentsAgain`.
        /// </summary>
        private bool _updatingBuondsInProgress;
        private volatile bool _needUpdateFragmentsAgain;
        #region drag'n'drop
        private DateTime? _currentTime;
        private bool _mouseDown;
        private bool _dragging;
        /// <summary>
        /// Coordinate along the time axis (Y when vertical, X otherwise) where the last drag step
        /// ended.
        /// </summary>
        private double _prevMousePos;
        #endregion

        public TimeLine()
        {
            InitializeComponent();

            _rectangleBrush = Application.Current.Resources["McOrangeBrush"] as SolidColorBrush;
            Init();
        }

        /// <summary>
        /// Arranges the marker grids, fragment strip and cursor rectangles for a vertical axis, or
        /// places the start and end labels at the bottom corners for a horizontal one.
        /// </summary>
        private void Init()
        {
            if (_isVertical)
            {
                Grid.SetColumn(StartTimeGrid, 0);
                Grid.SetRow(StartTimeGrid, 0);
                StartTimeGrid.Width = MarkersWidth;

                Grid.SetColumn(EndTimeGrid, 0);
                Grid.SetRow(EndTimeGrid, 4);
                EndTimeGrid.Width = MarkersWidth;

                Grid.SetColumn(LayoutGrid, 0);
                Grid.SetRow(LayoutGrid, 1);
                LayoutGrid.Width = 30;
                LayoutGrid.HorizontalAlignment = HorizontalAlignment.Right;

                CurrentTimeRect.Width = MarkersWidth;
                CurrentTimeRect.Margin = new Thickness(_markersLeftMargin, 0, 0, 0);
                CurrentTimeRect.Height = 3;

                PointerRect.Width = MarkersWidth;
                PointerRect.Margin = new Thickness(_markersLeftMargin, 0, 0, 0);
                PointerRect.Height = 3;

                FirstRow.Height = new GridLength(30);
                LastRow.Height = new GridLength(30);
            }
            else
            {
                Grid.SetColumn(StartTimeTb, 0);
                Grid.SetRow(StartTimeTb, 1);
                StartTimeTb.VerticalAlignment = VerticalAlignment.Bottom;
                StartTimeTb.HorizontalAlignment = HorizontalAlignment.Left;

                Grid.SetColumn(EndTimeTb, 2);
                Grid.SetRow(EndTimeTb, 1);
                EndTimeTb.VerticalAlignment = VerticalAlignment.Bottom;
                EndTimeTb.HorizontalAlignment = HorizontalAlignment.Right;

                Grid.SetColumn(LayoutGrid, 0);
                Grid.SetColumnSpan(LayoutGrid, 3);
                Grid.SetRow(LayoutGrid, 0);
                LayoutGrid.Height = 30;

                CurrentTimeRect.Width = 3;
                CurrentTimeRect.Height = 30;

                PointerRect.Width = 3;
                PointerRect.Height = 30;
            }
        }

        /// <summary>
        /// Hides the hover pointer and cancels a pending press, so a button released outside the
        /// panel selects nothing.
        /// </summary>
        private void DrawingPanel_OnMouseLeave(object sender, MouseEventArgs e)
        {
            PointerGrid.Visibility = Visibility.Collapsed;
            _mouseDown = false;
        }
        
        private void DrawingPanel_OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            PointerGrid.Visibility = Visibility.Collapsed;
            _mouseDown = false;
        }

        /// <summary>
        /// After a press, the first move turns the gesture into a drag, so the release that follows
        /// does not select a time. The pointer follows the mouse in both cases.
        /// </summary>
        private void DrawingPanel_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDown || _dragging)
            {
                MoveTimeLine(e);
                _dragging = true;
            }
            
            MovePointer(e);
        }

        /// <summary>
        /// Capturing the mouse keeps move and up events coming even when the cursor leaves the
        /// panel during a drag.
        /// </summary>
        private void DrawingPanel_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DrawingPanel.CaptureMouse();
            _prevMousePos = GetMousePosCoord(e);
            _mouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// Only a press with no movement counts as a click; a drag just ends here.
        /// </summary>
        private void DrawingPanel_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_dragging)
            {
                if (_mouseDown)
                {
                    var selectedTime = GetTime(GetMousePosCoord(e));
                    // A `MinValue` result is treated as no selection: capture is released and no
                    // event is raised.
                    if (selectedTime == DateTime.MinValue)
                    {
                        _mouseDown = false;
                        DrawingPanel.ReleaseMouseCapture();
                        return;
                    }
                    else
                    {
                        SetCurrentTime(selectedTime);
                        OnTimeSelected(this, new TimeSelectedEventArgs
                            {
                                SelectedTime = selectedTime.ToUniversalTime()
                            });
                    }
                }
            }
            _dragging = false;
            _mouseDown = false;
            DrawingPanel.ReleaseMouseCapture();
        }

        private void DrawingPanel_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up shrinks the range to 2/3, wheel down grows it by 3/2, keeping the centre
            // fixed.
            double zoomFactor = e.Delta > 0 ? 2.0 / 3.0 : 3.0 / 2.0;

            var currentLength = _toTime.Ticks - _fromTime.Ticks;
            // For a 6-hour range and wheel up, dt is -1 hour, so the new bounds are `_fromTime`+1h
            // and `_toTime`-1h, a 4-hour range. The local names are swapped: `toTime` holds the
            // new start.
            var dt = (long)(currentLength * zoomFactor - currentLength) / 2;
            var toTime = _fromTime.AddTicks(-dt);
            var fromTime = _toTime.AddTicks(dt);
            var timeSpan = fromTime - toTime;

            // Zoom steps that would leave a range longer than 3 days or shorter than 2 minutes are
            // ignored.
            if (timeSpan > new TimeSpan(3,0,0,0) || timeSpan < new TimeSpan(0, 0, 2, 0))
                return;

            SetBoundTimes(toTime, fromTime);
            DrawElements();
            RequestUpdateFragments();
        }

        /// <summary>
        /// Shifts the range by the same fraction of its length as the mouse moved across the panel.
        /// With a 600-pixel panel showing 6 hours, a 100-pixel move shifts both bounds by 1 hour,
        /// in the opposite direction, so the content follows the mouse.
        /// </summary>
        private void MoveTimeLine(MouseEventArgs e)
        {
            var mousePos = GetMousePosCoord(e);
            var dx = mousePos - _prevMousePos;
            var percentShift = dx / GetElementLength(DrawingPanel);
            var ticksShift = -(long) ((_toTime.Ticks - _fromTime.Ticks)*percentShift);
            SetBoundTimes(_fromTime.AddTicks(ticksShift), _toTime.AddTicks(ticksShift));
            SetCurrentTime(_currentTime);
            _prevMousePos = mousePos;
            DrawElements();
            RequestUpdateFragments();
        }

        /// <summary>
        /// Asks the host for fragments only when the loaded ones no longer cover the visible range
        /// minus a 10% margin at either end, or when none are loaded.
        /// </summary>
        private void RequestUpdateFragments()
        {
            if (_updatingBuondsInProgress)
            {
                _needUpdateFragmentsAgain = true;
                return;
            }

            var reserveDt = (_toTime.Ticks - _fromTime.Ticks)/10;

            var fragmentExist = _archiveFragments.Count > 0;
            if (fragmentExist)
            {
                // Fragment times are local-converted here, because the bounds are local.
                var needUpdateLeft = _archiveFragments[0].FromTime.ToLocalTime() > _fromTime.AddTicks(reserveDt);
                var needUpdateRight = _archiveFragments[_archiveFragments.Count - 1].ToTime.ToLocalTime() < _toTime.AddTicks(-reserveDt);
                if (!needUpdateLeft && !needUpdateRight)
                    return;
            }

            // Set before raising the event, so a synchronous `SetFragments` call from the handler
            // can clear it again.
            _updatingBuondsInProgress = true;

            OnUpdateBuonds(this, new UpdateBoundsEventArgs
            {
                FromTime = _fromTime.AddTicks(-reserveDt).ToUniversalTime(),
                ToTime = _toTime.AddTicks(reserveDt).ToUniversalTime()
            });
        }

        private void MovePointer(MouseEventArgs e)
        {
            var mousePos = GetMousePosCoord(e);
            // The pointer label shows the time under the mouse, not the selected time.
            PointingTimeTb.Text = GetTime(mousePos).ToString("HH:mm:ss");
            PointerGrid.Visibility = Visibility.Visible;
            PlaceOnTimeLine(PointerGrid, mousePos);
        }

        protected virtual void OnTimeSelected(object source, TimeSelectedEventArgs args)
        {
            var handler = TimeSelected;
            if (handler != null) handler(source, args);
        }

        protected virtual void OnUpdateBuonds(object source, UpdateBoundsEventArgs args)
        {
            var handler = UpdateBuonds;
            if (handler != null) handler(source, args);
        }

        /// <summary>
        /// Adds only fragments whose Id is not yet stored, then sorts with the fragment type's own
        /// ordering. The request that was waiting is re-sent here, after the in-progress flag is
        /// cleared.
        /// </summary>
        public void SetFragments(FragmentsList fragmentsList)
        {
            foreach (var fragment in fragmentsList.Fragments)
            {
                if (_archiveFragments.All(a => a.Id != fragment.Id))
                    _archiveFragments.Add(fragment);
            }
            _archiveFragments.Sort();
            _updatingBuondsInProgress = false;
            if (_needUpdateFragmentsAgain)
            {
                _needUpdateFragmentsAgain = false;
                RequestUpdateFragments();
            }
            // With nothing stored, no redraw happens, so the panel keeps what it showed before.
            if (_archiveFragments == null || _archiveFragments.Count < 1)
                return;

            DrawElements();
        }

        /// <summary>
        /// Rebuilds the panel from scratch: dark background strip for the markers, marker lines and
        /// labels, fragment bars, then the pointer and cursor. The pointer and cursor are re-added
        /// last because `Children.Clear` removed them, and adding them last keeps them above the
        /// bars.
        /// </summary>
        private void DrawElements()
        {
            DrawingPanel.Children.Clear();
            DrawingPanel.Children.Add(
                new Canvas
                    {
                        Height = DrawingPanel.ActualHeight,
                        Width = MarkersWidth,
                        Margin = new Thickness(_markersLeftMargin, 0, 0, 0),
                        Background = new SolidColorBrush(Colors.Black),
                        Opacity = 0.6
                    });
            DrawMarkersGrid();

            if (_archiveFragments != null && _archiveFragments.Count > 0)
                DrawFragments();

            DrawingPanel.Children.Add(PointerGrid);
            DrawingPanel.Children.Add(CurrentTime);
            SetCurrentTime(_currentTime);
        }

        /// <summary>
        /// Walks the fragments in sorted order, skips those wholly outside the range and merges
        /// bars that start within one pixel of the current bar's end. Bars from 10 to 20 px and
        /// from 20.5 to 30 px become one bar from 10 to 30 px. The last open bar is drawn after the
        /// loop.
        /// </summary>
        private void DrawFragments()
        {
            var currentRect = new Rect();
            foreach (var fragment in _archiveFragments)
            {
                if (fragment.ToTime.ToLocalTime() < _fromTime ||
                    fragment.FromTime.ToLocalTime() > _toTime)
                    continue;

                var newRect = CreateRectFromFragment(fragment);
                if (newRect.Left - 1 < currentRect.Right) //fragments are nearby
                {
                    currentRect = new Rect(currentRect.Left, 0, newRect.Right - currentRect.Left, newRect.Height);
                }
                else
                {
                    var currentRectangle = CreateRectangleFromRect(currentRect);
                    DrawingPanel.Children.Add(currentRectangle);
                    currentRect = newRect;
                }
            }
            {
                var currentRectangle = CreateRectangleFromRect(currentRect);
                DrawingPanel.Children.Add(currentRectangle);
            }
        }
        /// <summary>
        /// The bar's thickness across the axis follows `LayoutGrid`, and its length is the rect
        /// width.
        /// </summary>
        private Rectangle CreateRectangleFromRect(Rect newRect)
        {
            var currentRectangle = new Rectangle();
            PlaceOnTimeLine(currentRectangle, newRect.Left);
            SetElementSizeOnTimeline(currentRectangle, newRect.Width);
            currentRectangle.Fill = _rectangleBrush;
            return currentRectangle;
        }

        private void DrawMarkersGrid()
        {
            var timeMarkers = GetTimeMarkers();

            foreach (var markerTime in timeMarkers)
            {
                var deltaPixels = GetDatePos(markerTime);
                PlaceMarkerRectOnTimeLine(deltaPixels);
                PlaceMarkerTextOnTimeLine(markerTime, deltaPixels);
            }
        }

        /// <summary>
        /// Labels within 15 pixels of the current-time cursor are not added, so they don't overlap
        /// the cursor label. Midnight markers also get a faded date label 15 pixels above the time.
        /// </summary>
        private void PlaceMarkerTextOnTimeLine(DateTime markerTime, double deltaPixels)
        {
            const int padding = 15;
            var text = new TextBlock
                           {
                               Margin = new Thickness(_markersLeftMargin, 0, 0, 0),
                               FontSize = 11,
                               HorizontalAlignment = HorizontalAlignment.Left,
                               Foreground = _whiteBrush,
                               Text = markerTime.ToString("HH:mm")
                           };

            // Without a current time, `MinValue` maps to a position far before the range, so no
            // label is hidden for its sake.
            var cursorPosition = GetDatePos(_currentTime ?? DateTime.MinValue);
            if (markerTime.Hour == 0 && markerTime.Minute == 0 && markerTime.Second == 0)
            {
                TextBlock dateText = new TextBlock
                {
                    Margin = new Thickness(_markersLeftMargin, -15, 0, 0),
                    FontSize = 11,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Foreground = _whiteBrush,
                    Text = markerTime.ToString("dd MMM yyyy"),
                    Opacity = 0.7
                };
                PlaceOnTimeLine(dateText, deltaPixels + 3);
                if ((deltaPixels - cursorPosition) > padding || (cursorPosition - deltaPixels) > padding)
                    DrawingPanel.Children.Add(dateText);
            }
            if ((deltaPixels - cursorPosition) > padding || (cursorPosition - deltaPixels) > padding)
                DrawingPanel.Children.Add(text);

            PlaceOnTimeLine(text, deltaPixels + 3);
        }

        /// <summary>
        /// A 1-pixel, semi-transparent line across the marker column.
        /// </summary>
        private void PlaceMarkerRectOnTimeLine(double deltaPixels)
        {
            var markerRect = new Rectangle
                                 {
                                     Margin = new Thickness(_markersLeftMargin, 0, 0, 0),
                                     Height = 1,
                                     Width = MarkersWidth,
                                     Fill = _whiteBrush,
                                     Stroke = null,
                                     HorizontalAlignment = HorizontalAlignment.Stretch,
                                     VerticalAlignment = VerticalAlignment.Top,
                                     Opacity = 0.3
                                 };
            DrawingPanel.Children.Add(markerRect);
            PlaceOnTimeLine(markerRect, deltaPixels);
        }

        /// <summary>
        /// A null argument keeps that bound as it is. This method only updates the bounds and their
        /// labels; callers redraw and request fragments themselves.
        /// </summary>
        public void SetBoundTimes(DateTime? fromTime, DateTime? toTime)
        {
            _fromTime = fromTime.HasValue ? fromTime.Value.ToLocalTime() : _fromTime;
            _toTime = toTime.HasValue ? toTime.Value.ToLocalTime() : _toTime;
            StartTimeTb.Text = _fromTime.ToString("dd MMM yyyy\nHH:mm");
            EndTimeTb.Text = _toTime.ToString("HH:mm\ndd MMM yyyy");
        }

        /// <summary>
        /// Maps a fragment to a strip along the axis, clipped to the layout length and at least 1
        /// pixel long. With a 500-pixel layout, a fragment from -50 to 100 px gives left 0 and
        /// width 100; one from 450 to 600 gives width 50.
        /// </summary>
        private Rect CreateRectFromFragment(ArchiveFragment archiveFragment)
        {
            var startPoint = new Point(GetDatePos(archiveFragment.FromTime.ToLocalTime()), 0);
            var endPoint = new Point(GetDatePos(archiveFragment.ToTime.ToLocalTime()), LayoutGrid.ActualWidth);
            var rect = new Rect(startPoint, endPoint);
            // The extra pixel lets touching fragments merge in `DrawFragments`.
            var width = rect.Width + 1;
            var layoutHeight = GetElementLength(LayoutGrid);
            if (rect.Left < 0 && rect.Right > layoutHeight)
                width = layoutHeight;
            else if(rect.Left < 0)
                width = rect.Right;
            else if (rect.Right > layoutHeight)
                width = layoutHeight - rect.Left;
            width = width > 1 ? width : 1;
            var left = rect.Left > 0 ? rect.Left : 0;
            var newRect = new Rect(left, 0, width, 0);
            return newRect;
        }

        /// <summary>
        /// Linear map from time to pixels. For a 10:00 to 12:00 range on a 600-pixel panel, 10:30
        /// gives 150. Times outside the range give negative values or values above the length.
        /// </summary>
        private double GetDatePos(DateTime time) //0...timeline panel height
        {
            var totalTicks = _toTime.Ticks - _fromTime.Ticks;
            var deltaTicks = time.Ticks - _fromTime.Ticks;
            var percents = (double)deltaTicks / (double)totalTicks;
            return GetElementLength(DrawingPanel) * percents;
        }

        /// <summary>
        /// Inverse of `GetDatePos`: on that same panel, position 150 gives 10:30.
        /// </summary>
        private DateTime GetTime(double x)
        {
            var clickPos = x;
            var positionPercent = clickPos / GetElementLength(DrawingPanel);

            var totalTicks = _toTime.Ticks - _fromTime.Ticks;
            var realTicks = (long)(totalTicks * positionPercent);
            var result = _fromTime.AddTicks(realTicks);
            return result;
        }

        /// <summary>
        /// The cursor is hidden for null or `MinValue`, and also when it falls before the first
        /// pixel or past the panel end. Its position is still updated, so it reappears at the right
        /// place when scrolled back in.
        /// </summary>
        public void SetCurrentTime(DateTime? currentTime)
        {
            _currentTime = currentTime.GetValueOrDefault().ToLocalTime();
            if (currentTime == null || currentTime.Value == DateTime.MinValue)
            {
                CurrentTime.Visibility = Visibility.Collapsed;
                return;
            }
            CurrentTime.Visibility = Visibility.Visible;
            var pos = GetDatePos(_currentTime.Value);
            //show or hide current time cursor depends on its TimeLine position
            if (pos < 1)
                CurrentTime.Visibility = Visibility.Collapsed;
            if (pos > GetElementLength(DrawingPanel))
                CurrentTime.Visibility = Visibility.Collapsed;
            CurrentTimeTb.Text = _currentTime.Value.ToString("HH:mm:ss");
            PlaceOnTimeLine(CurrentTime, pos);
        }

        /// <summary>
        /// Empties the fragments and the panel and hides both cursors; the bounds themselves are
        /// kept.
        /// </summary>
        public void Clear()
        {
            if (_archiveFragments != null)
                _archiveFragments.Clear();
            DrawingPanel.Children.Clear();
            StartTimeTb.Text = "";
            EndTimeTb.Text = "";
            CurrentTime.Visibility = Visibility.Collapsed;
            PointerGrid.Visibility = Visibility.Collapsed;
            _currentTime = DateTime.MinValue;
        }

        /// <summary>
        /// Positions depend on the panel's actual size, so a resize needs a full redraw. A
        /// 100-pixel-wide panel gives a margin of 25.
        /// </summary>
        private void DrawingPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _markersLeftMargin = DrawingPanel.ActualWidth - MarkersWidth;
            DrawElements();
        }

        /// <summary>
        /// Picks a marker step from the list: the smallest one longer than the hours that 30 pixels
        /// cover, so labels stay about 30 pixels apart. On a 600-pixel panel showing 6 hours, 30
        /// pixels cover 0.3 hours, so the step is 30 minutes. If no step in the list is long
        /// enough, 182 hours is used.
        /// </summary>
        private IEnumerable<DateTime> GetTimeMarkers()
        {
            var result = new List<DateTime>();
            var panelLength = GetElementLength(DrawingPanel);
            var pixelsInHour = panelLength/(_toTime - _fromTime).TotalHours;
            pixelsInHour = 30 / pixelsInHour;
            var props = new [] // in hours
                            {
                                5.0/60.0 /*5 min*/,
                                10.0/60.0 /*10 min*/,
                                15.0/60.0 /*15 min*/,
                                30.0/60.0/*30 min*/,
                                1 /*1hour*/,
                                2,
                                3,
                                6,
                                12,
                                24,
                                48,
                                96
                            };
            var hoursToJump = 182.0;
            foreach (var step in props)
            {
                var propJump = (double)step;
                if (pixelsInHour < propJump)
                {
                    hoursToJump = propJump;
                    break;
                }
            }
            var jumpHoursT = hoursToJump;

            // Markers are counted from midnight of the start day, so they land on round times, and
            // only those after `_fromTime` are kept.
            var startMarkerTime = new DateTime(_fromTime.Year, _fromTime.Month, _fromTime.Day, 0, 0, 0, 0, _fromTime.Kind);
            while (startMarkerTime.AddHours(jumpHoursT) < _toTime)
            {
                var markerTime = startMarkerTime.AddHours(jumpHoursT);
                jumpHoursT += hoursToJump;
                
                if(markerTime > _fromTime)
                    result.Add(markerTime);
            }
            return result;
        }

        /// <summary>
        /// Uses the coordinate along the time axis, matching `GetElementLength` and
        /// `PlaceOnTimeLine`.
        /// </summary>
        private double GetMousePosCoord(MouseEventArgs e)
        {
            return _isVertical ? e.GetPosition(DrawingPanel).Y : e.GetPosition(DrawingPanel).X;
        }

        private double GetElementLength(FrameworkElement elemrnt)
        {
            return _isVertical ? elemrnt.ActualHeight : elemrnt.ActualWidth;
        }

        private void PlaceOnTimeLine(FrameworkElement control, double pos)
        {
            if(_isVertical)
                Canvas.SetTop(control, pos);
            else
                Canvas.SetLeft(control, pos);
        }

        /// <summary>
        /// Sets length along the axis and fills the full layout thickness across it.
        /// </summary>
        private void SetElementSizeOnTimeline(FrameworkElement control, double size)
        {
            if (_isVertical)
            {
                control.Width = LayoutGrid.ActualWidth;
                control.Height = size;
            }
            else
            {
                control.Height = LayoutGrid.ActualHeight;
                control.Width = size;
            }
        }

        /// <summary>
        /// The clip starts 100 pixels left of the element and covers its full new size.
        /// </summary>
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RectClip.Rect = new Rect(-100, 0, e.NewSize.Width + 100, e.NewSize.Height);
        }

        /// <summary>
        /// Toggles the timeline column between zero width and Auto, swapping the arrow icon to
        /// match.
        /// </summary>
        private void SwitchTimeLine_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            if (TimeLineColumn.Width.IsAuto || TimeLineColumn.Width.IsStar)
            {
                TimeLineColumn.Width = new GridLength(0);
                SwitchTimeLineImage.Source = new BitmapImage(new Uri("/CameraView;component/Images/ArchiveIcons/arrow_left.png", UriKind.Relative));
            }
            else
            {
                SwitchTimeLineImage.Source = new BitmapImage(new Uri("/CameraView;component/Images/ArchiveIcons/arrow_right.png", UriKind.Relative));
                TimeLineColumn.Width = GridLength.Auto;
            }
        }

        /// <summary>
        /// Raised opacity on hover; `SwitchTimeLineGrid_OnMouseLeave` restores 0.3.
        /// </summary>
        private void SwitchTimeLine_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SwitchTimeLineGrid.Opacity = 0.7;
        }

        private void SwitchTimeLineGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SwitchTimeLineGrid.Opacity = 0.3;
        }
    }
}
