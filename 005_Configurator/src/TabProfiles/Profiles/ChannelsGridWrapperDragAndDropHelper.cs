/*
 * Turns a press-and-drag on one channel panel of a channels grid into a WPF drag-and-drop that
 * swaps two panels. A left-button press records the start points. The first preview mouse move
 * past the system drag distance builds a translucent preview adorner, attaches the drag-over,
 * drag-leave and drag-enter handlers, and runs the blocking DoDragDrop. A drop onto another panel
 * hands both panels to SwapChannelGridPanelsAction, and other drag endings clear the selection
 * through UnselectAllChannelGridPanelsAction. Both actions are public fields the owner assigns;
 * while one is null, its call is skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Gardalor.GUI;
using GUISDK.Helpers;
using GUISDK.Themes;

namespace Configurator.TabProfiles.Profiles
{
	internal class ChannelsGridWrapperDragAndDropHelper
	{
		/// <summary>
		/// Custom data format that tags the dragged panel; drop and drag-enter check for it, so a
		/// drop carrying other data is ignored.
		/// </summary>
		private const string DataFormatForDragAndDrop = "channelGridPanel";
		private readonly ChannelsGridWrapper _channelsGridWrapper;
		/// <summary>
		/// Size of the preview rectangle; OnDragOver also subtracts half of each side from the
		/// preview offsets.
		/// </summary>
		private Size _dragAndDropPreviewControlSize = new Size(150, 90);

		private DragAdorner _adorner;
		private AdornerLayer _layer;
		private Point _dragStartPointRelativeGrigControl;
		private Point _dragStartPointRelativeContentControl;
		/// <summary>
		/// Set by every left-button press and read on mouse move; it is cleared only when the press
		/// was not over a panel that has a channel.
		/// </summary>
		private bool _leftMouseButtonPressed;

		public ChannelsGridWrapperDragAndDropHelper(ChannelsGridWrapper channelsGridWrapper)
		{
			_channelsGridWrapper = channelsGridWrapper;
			_channelsGridWrapper.Drop += OnDrop;
			_channelsGridWrapper.PreviewMouseMove += OnPreviewMouseMove;
			_channelsGridWrapper.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
			// Without AllowDrop the wrapper would raise no Drop event for OnDrop.
			_channelsGridWrapper.AllowDrop = true;
		}

		public Action<ChannelGridPanel, ChannelGridPanel> SwapChannelGridPanelsAction;
		public Action UnselectAllChannelGridPanelsAction;

		private void OnDrop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormatForDragAndDrop))
			{
				return;
			}

			ContentControl targetElement = AncestorHelper.FindAncestor<ContentControl>(e.OriginalSource as DependencyObject);
			if (targetElement == null)
			{
				return;
			}
			var draggedElement = e.Data.GetData(DataFormatForDragAndDrop) as ContentControl;
			if (draggedElement == null)
			{
				return;
			}
			var firstChannelGridPanel = targetElement as ChannelGridPanel;
			var secondChannelGridPanel = draggedElement as ChannelGridPanel;
			if (firstChannelGridPanel != null && secondChannelGridPanel != null)
			{
				// The dragged panel is passed first and the drop target second.
				SwapChannelGridPanelsAction?.Invoke(secondChannelGridPanel, firstChannelGridPanel);
			}
			else
			{
				// Reached when the drop lands on a content control that is not a panel, or the
				// dragged data is not a panel.
				UnselectAllChannelGridPanelsAction?.Invoke();
			}

			e.Handled = true;
		}

		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (!_leftMouseButtonPressed)
			{
				return;
			}

			var currentPoint = e.GetPosition(_channelsGridWrapper);
			var diff = _dragStartPointRelativeGrigControl - currentPoint;

			// A drag starts only while the button is still down and the pointer has moved more
			// than the system minimum on at least one axis from the press point.
			if (!(e.LeftButton == MouseButtonState.Pressed &&
			      (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
			       Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)))
			{
				return;
			}
			var channelGridPanel = AncestorHelper.FindAncestor<ChannelGridPanel>(e.OriginalSource as DependencyObject);
			// A press on empty space or on a panel without a channel disarms dragging until the
			// next press.
			if (channelGridPanel?.Channel == null)
			{
				_leftMouseButtonPressed = false;
				return;
			}

			var visualBrush = new VisualBrush(channelGridPanel);
			var adornerDraggedItem = new Rectangle
			{
				Fill = visualBrush,
				Width = _dragAndDropPreviewControlSize.Width,
				Height = _dragAndDropPreviewControlSize.Height,
				IsHitTestVisible = false,
				Stroke = StyleDictionary.GrayBrush,
				StrokeThickness = 2
			};
			_adorner = new DragAdorner(channelGridPanel, adornerDraggedItem)
			{
				Opacity = 0.7
			};

			_layer = AdornerLayer.GetAdornerLayer(channelGridPanel);
			_layer.Add(_adorner);
			// DoDragDrop blocks until the drag ends, so these handlers are attached for this one
			// drag only and are detached as soon as it returns.
			_channelsGridWrapper.PreviewDragOver += OnDragOver;
			_channelsGridWrapper.DragLeave += OnDragLeave;
			_channelsGridWrapper.DragEnter += OnDragEnter;

			DataObject dragData = new DataObject(DataFormatForDragAndDrop, channelGridPanel);
			DragDrop.DoDragDrop(channelGridPanel, dragData, DragDropEffects.Move);
			_channelsGridWrapper.PreviewDragOver -= OnDragOver;
			_channelsGridWrapper.DragLeave -= OnDragLeave;
			_channelsGridWrapper.DragEnter -= OnDragEnter;

			if (_adorner == null)
			{
				return;
			}
			// After the drag the preview is removed and the field cleared, so any later OnDragOver
			// returns early; the selection is then cleared.
			var layer = AdornerLayer.GetAdornerLayer(_channelsGridWrapper);
			layer.Remove(_adorner);
			_adorner = null;
			UnselectAllChannelGridPanelsAction?.Invoke();
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var targetElement = AncestorHelper.FindAncestor<ChannelGridPanel>(e.OriginalSource as DependencyObject);
			// Two start points are kept: one in wrapper coordinates for the drag threshold, and
			// both are used by OnDragOver to place the preview.
			_dragStartPointRelativeGrigControl = e.GetPosition(_channelsGridWrapper);
			_dragStartPointRelativeContentControl = e.GetPosition(targetElement);
			_leftMouseButtonPressed = true;
		}

		private void OnDragOver(object sender, DragEventArgs args)
		{
			if (_adorner == null)
			{
				return;
			}

			// Pointer movement since the press, plus the press point inside the panel, minus half
			// the preview size: with the press at (200,100) in the wrapper and (30,20) in the
			// panel and the pointer now at (260,140), x = 260-200-75+30 = 15 and y = 140-100-45+20
			// = 15.
			var x = args.GetPosition(_channelsGridWrapper).X - _dragStartPointRelativeGrigControl.X -
			        _dragAndDropPreviewControlSize.Width / 2d +
			        _dragStartPointRelativeContentControl.X;
			var y = args.GetPosition(_channelsGridWrapper).Y - _dragStartPointRelativeGrigControl.Y -
			        _dragAndDropPreviewControlSize.Height / 2d +
			        _dragStartPointRelativeContentControl.Y;

			_adorner.LeftOffset = x;
			_adorner.TopOffset = y;
		}

		private void OnDragLeave(object sender, DragEventArgs e)
		{
			if (!Equals(e.OriginalSource, this))
			{
				return;
			}
			Point position = e.GetPosition(_channelsGridWrapper);
			if (VisualTreeHelper.GetContentBounds(_channelsGridWrapper).Contains(position))
			{
				return;
			}
			e.Handled = true;
		}

		private static void OnDragEnter(object sender, DragEventArgs e)
		{
			// Effects are left as they are only for this helper's panel data coming from an
			// element other than the sender; in every other case the no-drop effect is shown.
			if (e.Data.GetDataPresent(DataFormatForDragAndDrop) && sender != e.Source)
			{
				return;
			}
			e.Effects = DragDropEffects.None;
		}
	}
}
