/*
 * Lists every channel in a configuration as rows of a list view and exports them to CSV or XPS.
 * StartChecking walks the object tree breadth-first, building one CheckDataSource row per channel
 * from its address, device model, main stream format, owning server and detector flags. It then
 * binds the rows to LvChannels. The stored config also supplies the default export file name, so
 * StartChecking has to run before Export is clicked. While this window is open, the window that
 * was active when it was constructed is dimmed with a blackout effect, which is removed on close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Xps.Packaging;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization.Strings;
using Microsoft.Win32;
using Strings = Localization.Strings;
using Folders = Configurator.PathHolder;

namespace Configurator.TabCameras
{
	/// <summary>
	/// Логика взаимодействия для CheckChannelsStatesForm.xaml
	/// </summary>
	public partial class CheckChannelsStatesForm : Window
	{
		/// <summary>
		/// Rows built by StartChecking; the list view displays them and the CSV export reads them
		/// directly.
		/// </summary>
		private readonly ObservableCollection<CheckDataSource> checkSrcList = new ObservableCollection<CheckDataSource>();
		private CommonConfig commonConfig;
		/// <summary>
		/// Captured at construction; it carries the blackout effect from Loaded until Closed, when
		/// the effect and the reference are cleared.
		/// </summary>
		private Window _windowParent;

		public CheckChannelsStatesForm()
		{
			InitializeComponent();
			_windowParent = AncestorHelper.FindActiveWindow();
			Loaded += OnLoaded;
			Closed += OnClosed;
		}

		private void OnClosed(object sender, EventArgs eventArgs)
		{
			if (_windowParent != null)
			{
				_windowParent.Effect = null;
				_windowParent = null;
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (_windowParent != null)
			{
				var effect = new GUISDK.BlackoutEffect();
				_windowParent.Effect = effect;
			}
		}

		public void StartChecking(CommonConfig commonConfig)
		{
			this.commonConfig = commonConfig;
			// The two queues advance in lockstep, with each queued group's path prefix at the same
			// position, starting with an empty prefix for the root; e.g. a channel Cam1 in folder
			// Floor2 under Building gets the full path Building / Floor2 / Cam1.
			var pathQueue = new Queue<string>();
			pathQueue.Enqueue("");
			var checkQueue = new Queue<SecObject>();
			checkQueue.Enqueue(commonConfig.ChannelsConfig.RootSecObject);
			while (checkQueue.Count > 0)
			{
				var childGroup = checkQueue.Dequeue();
				var parentPath = pathQueue.Dequeue();
				foreach (var secObject in childGroup.childObjects)
				{
					checkQueue.Enqueue(secObject);
					pathQueue.Enqueue(parentPath + secObject.Name + " / ");
				}
				foreach (var secChannel in childGroup.channels)
				{
					// A new DeviceInfoProvider is created for each channel to turn its device type
					// id into a model name.
					var cd = new CheckDataSource {Name = secChannel.Name, FullPath = parentPath + secChannel.Name, Address = secChannel.Ip, Camera = new DeviceInfoProvider().GetDeviceModelName(secChannel.DevTypeId)};
					// Formats not listed here leave Format null, so the cell and the CSV field
					// come out empty.
					switch (secChannel.MainStreamSettings.StreamFormat)
					{
						case VideoStreamFormats.H264:
							cd.Format = "H.264";
							break;
						case VideoStreamFormats.MJPEG:
							cd.Format = "MJPEG";
							break;
						case VideoStreamFormats.MPEG4_Part2:
							cd.Format = "MPEG4 Part2";
							break;
						case VideoStreamFormats.NotSelected:
							cd.Format = Strings.Configurator.CheckChannelsStatesForm.StreamFormatNotSelected;
							break;
					}
                    var server = commonConfig.GetServerByChannel(secChannel.Id);
                    // Channels with no server get an empty name rather than null.
                    cd.Server = server?.Name ?? "";
					// Flags show as + when enabled and stay blank otherwise.
					cd.Md = secChannel.IsMotionDetectorEnabled ? "+" : "";
					cd.Fd = secChannel.IsFaceDetectorEnabled ? "+" : "";
					cd.Indexator = secChannel.IsIndexatorEnabled ? "+" : "";
					checkSrcList.Add(cd);
				}
			}
			LvChannels.ItemsSource = checkSrcList;
		}

		private void bOk_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Row model for one channel; values are set once before the collection is bound, and the
		/// setters raise no change notifications.
		/// </summary>
		private class CheckDataSource : INotifyPropertyChanged
		{
			private string name;
			private string address;
			private string camera;
			private string format;
			private string server;
			private string md;
			private string fd;
			private string indexator;

			public string Name
			{
				get { return name; }
				set { name = value; }
			}

            public string FullPath { get; set; }

            public string Address
			{
				get { return address; }
				set { address = value; }
			}

			public string Camera
			{
				get { return camera; }
				set { camera = value; }
			}

			public string Format
			{
				get { return format; }
				set { format = value; }
			}

			public string Server
			{
				get { return server; }
				set { server = value; }
			}

			public string Md
			{
				get { return md; }
				set { md = value; }
			}

			public string Fd
			{
				get { return fd; }
				set { fd = value; }
			}

			public string Indexator
			{
				get { return indexator; }
				set { indexator = value; }
			}

			private void OnProperyChanged(string propName)
			{
				var handler = PropertyChanged;
				if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propName));
				}
			}
			public event PropertyChangedEventHandler PropertyChanged;
		}

		private void bExport_Click(object sender, RoutedEventArgs e)
		{
			var dlg = new SaveFileDialog();
			dlg.InitialDirectory = Folders.ConfiguratorTempPath;
			dlg.FileName = commonConfig.Name;
			dlg.DefaultExt = ".csv";
			// The filter order fixes FilterIndex, with 1 meaning CSV and 2 meaning XPS, as the
			// checks below assume.
			dlg.Filter = Strings.Configurator.CheckChannelsStatesForm.ExportDialogFilter1 + "|*.csv|" +
			             Strings.Configurator.CheckChannelsStatesForm.ExportDialogFilter2 + "|*.xps";

			var result = dlg.ShowDialog();
			if (result == true)
			{
				try
				{
					if (dlg.FilterIndex == 1)
					{
						// Writes UTF-16 text with each field followed by a semicolon. The header
						// comes from the list view's columns while row values follow a fixed
						// property order, so the two must be kept aligned when columns change.
						using (var writer = new StreamWriter(dlg.FileName, false, System.Text.Encoding.Unicode))
						{
							foreach (var column in LvChannels.Columns)
							{
								writer.Write("{0};", column.Header.ToString());
							}
							writer.WriteLine();
							foreach (var cd in checkSrcList)
							{
								writer.Write("{0};", cd.Name);
								writer.Write("{0};", cd.Address);
								writer.Write("{0};", cd.Camera);
								writer.Write("{0};", cd.Format);
								writer.Write("{0};", cd.Server);
								writer.Write("{0};", cd.Md);
								writer.Write("{0};", cd.Fd);
								writer.Write("{0};", cd.Indexator);
								writer.WriteLine();
							}
						}
					}
					if (dlg.FilterIndex == 2)
					{
						var
	package = Package.Open(dlg.FileName, FileMode.Create);
						var doc = new XpsDocument(package);
						var rsm = XpsDocument.CreateXpsDocumentWriter(doc);
						// A NaN height lets the list size to its content so every row is laid out
						// for the XPS page; the original height is restored in finally even if
						// writing fails.
						var originalHeight = LvChannels.Height;
						LvChannels.Height = double.NaN;
						// Layout errors are logged and swallowed so the export still goes ahead.
						try
						{
							LvChannels.UpdateLayout();
						}
						catch (Exception ex)
						{
							ex.LogException("error while update layout for channels");
						}

						try
						{
							rsm.Write(LvChannels);
						}
						finally
						{
							LvChannels.Height = originalHeight;
							try
							{
								LvChannels.UpdateLayout();
							}
							catch (Exception ex)
							{
								ex.LogException("error while update layout for channels_finally");
							}
						}
						doc.Close();
						package.Close();
					}
				}
				catch (Exception ex)
				{
					// Any failure in either export format is logged and shown to the user in a
					// message box, and the window stays open.
					CommonConfig.CommonConfigLogger.LogException(ex, "Ошибка экспорта.");
					MessageBox.Show(Strings.Configurator.CheckChannelsStatesForm.ExportError,
						Strings.Configurator.CheckChannelsStatesForm.ExportErrorTtitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}
	}
}
