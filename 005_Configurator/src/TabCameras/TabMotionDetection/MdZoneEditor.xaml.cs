/*
 * Code-behind for the motion-detection zone editor, driven by an MdZoneEditorVm taken from the
 * DataContext. When the context changes, the main real-time viewer and the viewer inside the
 * region selector both get the view model's init params and channel, and the region selector is
 * placed at the view model's initial rectangle. Zone edits and selection changes are pushed back
 * to the view model, and releasing the mouse on the region selector reports a capped object size.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK.Plugins;

namespace Configurator.TabCameras.TabMotionDetection
{
	/// <summary>
	/// Interaction logic for MdZoneEditor.xaml
	/// </summary>
	internal partial class MdZoneEditor : UserControl, IDisposable, IComponentConnector
	{
		private MdZoneEditorVm _viewModel;
		public MdZoneEditor()
		{
			InitializeComponent();
			base.DataContextChanged += OnDataContextChanged;
		}

		public void Dispose()
		{
			RegionSelector.Dispose();
			RtViewer.Dispose();
			base.DataContextChanged -= OnDataContextChanged;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A context that is not an MdZoneEditorVm leaves _viewModel null and moves the viewer
			// to the empty channel id.
			_viewModel = (e.NewValue as MdZoneEditorVm);
			if (_viewModel == null)
			{
				RtViewer.GoToChannel(System.Guid.Empty);
				return;
			}
			RtViewer.Initialize(_viewModel.ViewerInitParams);
			RtViewer.ApplySettings(new RtViewerSettings
			{
				DisplayMode = ChannelDisplayModes.ScaledToDiagonal
			});
			RtViewer.GoToChannel(_viewModel.ChannelId);
			SetRtViewerParamsForRegionSelector(_viewModel.ViewerInitParams);
			Rect initialRectForSelectRegion = _viewModel.GetInitialRectForSelectRegion();
			RegionSelector.Initialize(_viewModel.ChannelId, 646, 485, initialRectForSelectRegion);
			RegionSelector.SetRect(initialRectForSelectRegion.X, initialRectForSelectRegion.Y, initialRectForSelectRegion.Width, initialRectForSelectRegion.Height);
		}

		private void ClearArea(object sender, RoutedEventArgs e)
		{
			ZoneEditor.ClearAll();
			_viewModel.NotifyZoneChanged();
		}

		private void FillArea(object sender, RoutedEventArgs e)
		{
			ZoneEditor.FillAll();
			_viewModel.NotifyZoneChanged();
		}

		private void OnZelectedZoneChanged(object sender, SelectionChangedEventArgs e)
		{
			int selectedIndex = _viewModel.SelectedIndex;
			if (selectedIndex < 0)
			{
				_viewModel.SetCurrentZone(null);
				return;
			}
			MotionDetectorZoneVm motionDetectorZoneVm = _viewModel.ZoneList[selectedIndex];
			// Only the chosen zone is left with IsSelected true, then the region selector jumps to
			// the rectangle the view model gives for the new current zone.
			foreach (MotionDetectorZoneVm zone in _viewModel.ZoneList)
			{
				zone.IsSelected = false;
			}
			motionDetectorZoneVm.IsSelected = true;
			_viewModel.SetCurrentZone(motionDetectorZoneVm.Zone);
			Rect initialRectForSelectRegion = _viewModel.GetInitialRectForSelectRegion();
			RegionSelector.SetRect(initialRectForSelectRegion.X, initialRectForSelectRegion.Y, initialRectForSelectRegion.Width, initialRectForSelectRegion.Height);
		}

		private void RegionSelectorOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Each relative side is capped at 0.5 and rounded to two places, e.g. a 0.734 wide by
			// 0.237 high selection reports a size of 0.5 by 0.24.
			double relativeWidth = System.Math.Round(System.Math.Min(RegionSelector.RelativeRect.Width, 0.5), 2);
			double relativeHeight = System.Math.Round(System.Math.Min(RegionSelector.RelativeRect.Height, 0.5), 2);
			Size materialSize = new Size(relativeWidth, relativeHeight);
			_viewModel.OnObjectSizeChanged(materialSize);
		}

		private void ZoneEditorOnMouseUp(object sender, MouseButtonEventArgs e)
		{
			_viewModel.NotifyZoneChanged();
		}

		/// <summary>
		/// The region selector hosts its own RtViewer, which gets the same init params; any other
		/// content throws GardalorException.
		/// </summary>
		private void SetRtViewerParamsForRegionSelector(VideoViewerInitParams videoViewerInitParams)
		{
			if (!(RegionSelector.RtVideoViewerControl.Content is RtViewer rtViewer))
			{
				throw new GardalorException("Не удалось задать параметры вьювера в компоненте выбора минимальных размеров обхекта для детектирования.");
			}
			rtViewer.Initialize(videoViewerInitParams);
		}
	}
}
