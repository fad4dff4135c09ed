/*
 * Content of the face export window; its buttons bind to one command that runs an export and one
 * that closes the hosting styled window. Initialize must run before any export, because it sets up
 * the settings control and creates the export helper that StartExport uses. It also resets the
 * filters to the last two hours.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Gardalor.Archiving;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using FaceRecognition.Client.Report.Export;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization.Strings;

namespace FaceRecognition.Client.Report
{
	/// <summary>
	/// Настройки плагина для отчета
	/// </summary>
	internal partial class FaceReportExport
	{
		/// <summary>
		/// Null until Initialize creates it with the context's archive events reader.
		/// </summary>
		FaceReportExportHelper _faceReportExportHelper;
		public static readonly DependencyProperty StartExportCommandProperty =
			DependencyProperty.Register("StartExportCommand", typeof(ICommand), typeof(FaceReportExport), new PropertyMetadata(null));
		public ICommand StartExportCommand
		{
			get { return (ICommand)GetValue(StartExportCommandProperty); }
			set { SetValue(StartExportCommandProperty, value); }
		}
		public static readonly DependencyProperty CloseCommandProperty =
			DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(FaceReportExport), new PropertyMetadata(null));
		public ICommand CloseCommand
		{
			get { return (ICommand)GetValue(CloseCommandProperty); }
			set { SetValue(CloseCommandProperty, value); }
		}
		public static readonly DependencyProperty IsExportStartedProperty =
			DependencyProperty.Register("IsExportStarted", typeof(bool), typeof(FaceReportExport), new PropertyMetadata(false));

		CancellationToken _cancellationToken;
		public bool IsExportStarted
		{
			get { return (bool)GetValue(IsExportStartedProperty); }
			set { SetValue(IsExportStartedProperty, value); }
		}

		public FaceReportExport()
		{
			InitializeComponent();

			StartExportCommand = new RelayCommand(StartExport);
			CloseCommand = new RelayCommand(CloseWindow);
		}

		/// <summary>
		/// Закрыть окно настроек
		/// </summary>
		private void CloseWindow(object o)
		{
			// If no McStyledWindow contains this control, the command does nothing.
			McStyledWindow foundAncestor = AncestorHelper.FindAncestor<McStyledWindow>(this);
			foundAncestor?.Close();
		}

		/// <summary>
		/// Начинает экспорт лиц
		/// </summary>
		private void StartExport(object o)
		{
			// A press when no export is running reads the options, asks for a file, then blocks on
			// the export behind a modal wait dialog; IsExportStarted is true only for that span.
			if (!IsExportStarted)
			{
				// Options are read before the file dialog, so they reflect the filters as they
				// were at the moment of the press.
				FaceReportSearchOptions searchOptions = FaceReportSettings.GetSearchOptions();
				// Cancelling the save dialog returns with IsExportStarted still false and starts
				// no task.
				if (!_faceReportExportHelper.ShowFileSaveDialogSynchronously())
				{
					return;
				}

				IsExportStarted = true;
				_cancellationToken = new CancellationToken();
				Task task = _faceReportExportHelper.ExportAsync(searchOptions, _cancellationToken);

				// The dialog's work delegate waits on the export task with no timeout.
				using (var waitDialog = new WaitDialog(null, Localization.Strings.FaceRecognitionPlugin.Reports.ExportStarting, host => task.Wait(Timeout.Infinite)))
				{
					waitDialog.Run();
				}
				IsExportStarted = false;
			}
			else
			{
				_cancellationToken.ThrowIfCancellationRequested();
				IsExportStarted = false;
			}
		}

		public void Initialize(IFaceContext faceContext)
		{
			FaceReportSettings.Initialize(faceContext);
			IArchiveEventsReader archiveEventsReader = faceContext.PluginToolSet.ArchiveEventsReader;
			_faceReportExportHelper = new FaceReportExportHelper(faceContext, archiveEventsReader);

			ResetFilters();
		}

		public void ResetFilters()
		{
			FaceReportSettings.IsUseTimeFilter = true;
			FaceReportSettings.FilterDateTimeLocalEnd = DateTime.Now;
			// End is set before start from two separate reads of the clock; for example, at 14:00
			// the window is 12:00 to 14:00.
			FaceReportSettings.FilterDateTimeLocalStart = DateTime.Now.AddHours(-2);
			FaceReportSettings.InitializeChannelTree();
		}
	}
}
