/*
 * A dialog for choosing a sub- or extra-stream, its video format and its resolution, collected in
 * a SubStreamParameters object that the caller reads through Result after Apply. The constructor
 * hides the stream-type panel when the map has only one stream type, and hides the format panel
 * when formats don't matter. It also fills the resolution list. Picking a stream type refills the
 * format list from paramsMap and forces a format selection. Picking a format reads that format's
 * DeviceParameters flags to show or hide the resolution, FPS and compression panels.
 */
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor.IpDevices.Registration;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
	/// <summary>
	/// Логика взаимодействия для CameraSettingsEditor.xaml
	/// </summary>
	public partial class CameraSettingsEditor : Window
	{

		/// <summary>
		/// For each stream type, gives the formats it offers, and for each format the flags saying
		/// which settings the device can set separately.
		/// </summary>
		private Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> paramsMap;

		private SubStreamParameters subParams = new SubStreamParameters(Gardalor.StreamTypes.SubStream);
		
		public CameraSettingsEditor(IEnumerable<Resolution> resolutions, Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> paramsMap, bool paramsMapFormatIndependent)
		{
			InitializeComponent();
			this.paramsMap = paramsMap;
			if (paramsMap.Count == 1)
			{
				pStreamTypeParam.Visibility = Visibility.Collapsed;
			}
			else
			{
				pStreamTypeParam.Visibility = Visibility.Visible;	
			}

			if (paramsMapFormatIndependent)
			{
				pStreamFormatParam.Visibility = Visibility.Collapsed;
			}
			else
			{
				pStreamFormatParam.Visibility = Visibility.Visible;
			}

			var resStrings = new ObservableCollection<string>();
			foreach (Resolution r in resolutions)
			{
				// Entries take the form "640 x 480"; cbResolution_SelectionChanged turns the
				// chosen one back into a Resolution with Resolution.FromString.
				resStrings.Add(r.Width + " x " + r.Height);
			}
			cbResolution.ItemsSource = resStrings;
			// When the list has items, this raises cbResolution_SelectionChanged, so subParams
			// starts with the first resolution.
			cbResolution.SelectedIndex = 0;

		}

		private void cbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Reads the first newly selected string from the event, not from the combo box.
			string addedItem = (string)e.AddedItems[0];
			subParams.VideoResolution = Resolution.FromString(addedItem);
		}

		public ObservableCollection<string> StreamTypes
		{
			set
			{
				cbStreamType.ItemsSource = value;
				// Index 0 means SubStream to both selection handlers, and any other index means
				// ExtraStream.
				cbStreamType.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Returns the same object the handlers and DataContext change, not a snapshot.
		/// </summary>
		public SubStreamParameters Result { get { return subParams; } }

		private void bApply_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Apply stays enabled while at least one of the three "use camera setting" boxes is
			// unchecked, since only then is there a separate value to apply.
			bApply.IsEnabled = !cbIsUsingCamResolutionSetting.IsChecked.Value || !cbIsUsingCamFrameRateSetting.IsChecked.Value || !cbIsUsingCamCompressionSetting.IsChecked.Value;
		}

		private void bApply_Loaded(object sender, RoutedEventArgs e)
		{
			this.DataContext = subParams;
		}

		private void cbStreamType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ObservableCollection<VideoStreamFormats> resStrings = new ObservableCollection<VideoStreamFormats>();
			StreamTypes selectedType = (cbStreamType.SelectedIndex == 0) ? Gardalor.StreamTypes.SubStream : Gardalor.StreamTypes.ExtraStream;

			foreach (VideoStreamFormats vsf in paramsMap[selectedType].Keys)
			{
				resStrings.Add(vsf);
			}
			if (resStrings.Count > 0)
			{
				cbStreamFormats.ItemsSource = resStrings;
				pStreamFormatParam.IsEnabled = true;
				subParams.StreamType = selectedType;

				// A change of index raises cbStreamFormats_SelectionChanged on its own. When the
				// index is already 0 no event fires, so the handler is called directly with nulls
				// to refresh the panels for the new stream type.
				if (cbStreamFormats.SelectedIndex != 0)
				{
					cbStreamFormats.SelectedIndex = 0;
				}
				else
				{
					cbStreamFormats_SelectionChanged(null, null);
				}
			}
			else
			{
				pStreamFormatParam.IsEnabled = false;
				cbStreamFormats.ItemsSource = null;
			}
		}

		private void cbStreamFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			StreamTypes selectedType = (cbStreamType.SelectedIndex == 0) ? Gardalor.StreamTypes.SubStream : Gardalor.StreamTypes.ExtraStream;
			if (cbStreamFormats.SelectedIndex == -1)
				return;
			var format = (VideoStreamFormats)cbStreamFormats.SelectedValue;
			subParams.StreamFormat = format;
			// NotSelected keeps the flags at zero, so all three panels are hidden and every camera
			// setting is forced on.
			DeviceParameters dParams = 0;
			if (format != VideoStreamFormats.NotSelected)
			{
				dParams = paramsMap[selectedType][format];
			}

			// Each missing flag forces the camera's own value and hides its panel. A present flag
			// only shows the panel and leaves the user's earlier choice as it is.
			if ((dParams & DeviceParameters.SetsResolutionIndependently) == 0)
			{
				subParams.IsUsingCamResolutionSetting = true;
				pExtraParamResolution.Visibility = Visibility.Collapsed;
			}
			else
			{
				pExtraParamResolution.Visibility = Visibility.Visible;
			}
			if ((dParams & DeviceParameters.SetsFPSIndependently) == 0)
			{
				subParams.IsUsingCamFrameRateSetting = true;
				pExtraParamFPS.Visibility = Visibility.Collapsed;
			}
			else
			{
				pExtraParamFPS.Visibility = Visibility.Visible;
			}
			if ((dParams & DeviceParameters.SetsCompressionIndependently) == 0)
			{
				subParams.IsUsingCamCompressionSetting = true;
				pExtraParamCompression.Visibility = Visibility.Collapsed;
			}
			else
			{
				pExtraParamCompression.Visibility = Visibility.Visible;
			}
		}
	}
}
