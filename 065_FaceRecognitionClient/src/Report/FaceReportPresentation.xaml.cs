/*
 * Code-behind for a face-recognition report view. StartSearch builds a FaceReportArchiveProvider
 * from the search options and hands it to the scrollable list, which loads the results. The
 * selected row is kept in _selectedItem and mirrored into dependency properties for the XAML
 * bindings. Commands use the context's database presenter to add, update or open the selected
 * record in the face catalog, show its archive video full screen, or open an export dialog. When
 * the face database closes, the last search runs again.
 */
using Gardalor.Archiving;
using FaceRecognition.Client.Common;
using GUISDK;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization.Strings;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.GUI;
using gui = GUISDK;

namespace FaceRecognition.Client.Report
{
	/// <summary>
	/// 	Представление отчётов о распознавании лиц.
	/// </summary>
	internal partial class FaceReportPresentation
	{
		/// <summary>
		/// One viewer instance serves every full-screen preview; it is hidden between previews
		/// rather than recreated.
		/// </summary>
		private readonly ArchiveVideoViewer _archiveVideoViewer = new ArchiveVideoViewer();
		/// <summary>
		/// Created and initialized once in the constructor, then reused as the content of every
		/// export dialog.
		/// </summary>
		private readonly FaceReportExport _faceReportExport = new FaceReportExport();
		/// <summary>
		/// Set to true by the provider's LicenseErrorDetected handler in StartSearch; nothing in
		/// this class sets it back to false.
		/// </summary>
		public static readonly DependencyProperty IsLicenseErrorProperty = DependencyProperty.Register("IsLicenseError", typeof(bool),
			typeof(FaceReportPresentation), new PropertyMetadata(false));

		/// <summary>
		/// Mirrors HasInCatalog of the selected record and becomes null when the selection is not a
		/// FaceReportRecordVm.
		/// </summary>
		public static readonly DependencyProperty SelectedFaceIsIdetifiedProperty =
			   DependencyProperty.Register("SelectedFaceIsIdetified", typeof(bool?), typeof(FaceReportPresentation), new PropertyMetadata());

		public static readonly DependencyProperty SelectedItemNotNullProperty =
			   DependencyProperty.Register("SelectedItemNotNull", typeof(bool), typeof(FaceReportPresentation), new PropertyMetadata(false));

		/// <summary>
		/// Starts from the selected record's IsFaceImageLoaded and turns true when that record
		/// raises FaceImageLoaded.
		/// </summary>
		public static readonly DependencyProperty SelectedFaceItemLoadedProperty =
			   DependencyProperty.Register("SelectedFaceItemLoaded", typeof(bool), typeof(FaceReportPresentation), new PropertyMetadata(false));

		public static readonly DependencyProperty ShowPreviewCommandProperty =
				DependencyProperty.Register("ShowPreviewCommand", typeof(ICommand), typeof(FaceReportPresentation), new PropertyMetadata());

		public static readonly DependencyProperty StartExportCommandProperty =
				DependencyProperty.Register("StartExportCommand", typeof(ICommand), typeof(FaceReportPresentation), new PropertyMetadata());

		public static readonly DependencyProperty EditFaceDatabaseCommandProperty =
		DependencyProperty.Register("EditFaceDatabaseCommand", typeof(ICommand), typeof(FaceReportPresentation), new PropertyMetadata());

		public static readonly DependencyProperty AddToFaceDatabaseCommandProperty =
		DependencyProperty.Register("AddToFaceDatabaseCommand", typeof(ICommand), typeof(FaceReportPresentation), new PropertyMetadata());

		public static readonly DependencyProperty UpdateRecordInCatalogCommandProperty =
		DependencyProperty.Register("UpdateRecordInCatalogCommand", typeof(ICommand), typeof(FaceReportPresentation), new PropertyMetadata());

		private FaceReportRecordVm _selectedItem;
		private readonly IFaceContext _faceContext;

		private readonly IFullScreenController _fullScreenController;
		/// <summary>
		/// Remembered so OnFaceDatabaseClosed can repeat the last search; stays null until
		/// StartSearch first receives non-null options.
		/// </summary>
		private FaceReportSearchOptions _lastQueryOptions;

		public bool IsLicenseError
		{
			get { return (bool)GetValue(IsLicenseErrorProperty); }
			set { SetValue(IsLicenseErrorProperty, value); }
		}

		public bool? SelectedFaceIsIdetified
		{
			get { return (bool?)GetValue(SelectedFaceIsIdetifiedProperty); }
			set { SetValue(SelectedFaceIsIdetifiedProperty, value); }
		}

		public bool? SelectedItemNotNull
		{
			get { return (bool?)GetValue(SelectedItemNotNullProperty); }
			set { SetValue(SelectedItemNotNullProperty, value); }
		}

		public bool SelectedFaceItemLoaded
		{
			get { return (bool)GetValue(SelectedFaceItemLoadedProperty); }
			set { SetValue(SelectedFaceItemLoadedProperty, value); }
		}

		public event Action SearchFinished;

		public ICommand ShowPreviewCommand
		{
			get { return (ICommand)GetValue(ShowPreviewCommandProperty); }
			set { SetValue(ShowPreviewCommandProperty, value); }
		}

		public ICommand StartExportCommand
		{
			get { return (ICommand)GetValue(StartExportCommandProperty); }
			set { SetValue(StartExportCommandProperty, value); }
		}

		public ICommand EditFaceDatabaseCommand
		{
			get { return (ICommand)GetValue(EditFaceDatabaseCommandProperty); }
			set { SetValue(EditFaceDatabaseCommandProperty, value); }
		}

		public ICommand AddToFaceDatabaseCommand
		{
			get { return (ICommand)GetValue(AddToFaceDatabaseCommandProperty); }
			set { SetValue(AddToFaceDatabaseCommandProperty, value); }
		}

		public ICommand UpdateRecordInCatalogCommand
		{
			get { return (ICommand)GetValue(UpdateRecordInCatalogCommandProperty); }
			set { SetValue(UpdateRecordInCatalogCommandProperty, value); }
		}




		/// <summary>
		/// 	Конструктор класса <see cref="FaceReportPresentation"/>.
		/// </summary>
		public FaceReportPresentation(IFaceContext faceContext, IFullScreenController fullScreenController)
		{
			_faceContext = faceContext;
			_fullScreenController = fullScreenController;

			InitializeComponent();

			// Read once at construction: the CanExecute lambdas below capture this value, so a
			// later change in access rights does not change them.
			var canEdit = faceContext.PluginToolSet.CanAccessEditingAnalystPluginsInClient;
			ScrollableListView.SelectionChanged += SelectionChanged;
			ScrollableListView.EndingRequest += EndingRequest;

			ShowPreviewCommand = new RelayCommand(ShowPreviewFullScreenOnCommand);
			AddToFaceDatabaseCommand = new RelayCommand(AddToCatalog, obj => canEdit);
			EditFaceDatabaseCommand = new RelayCommand(GoToCatalog, obj => canEdit);
			UpdateRecordInCatalogCommand = new RelayCommand(UpdateRecordInCatalog, obj => canEdit);
			StartExportCommand = new RelayCommand(StartExport);

			// When the catalog editor closes, catalog membership may have changed, so the results
			// are reloaded.
			_faceContext.DatabasePresenter.FaceDatabaseClosed += OnFaceDatabaseClosed;
			_faceReportExport.Initialize(_faceContext);
		}

		private void StartExport(object o)
		{
			// Clears the filters of the reused export control so each dialog opens with fresh
			// settings.
			_faceReportExport.ResetFilters();

			var exportReportWindow = new McStyledWindow
			{
				Content = _faceReportExport,
				Width = 530,
				Height = 685,
				Title = Strings.FaceRecognitionPlugin.Reports.ExportHeader,
				Owner = AncestorHelper.FindActiveWindow(),
				ResizeMode = ResizeMode.NoResize
			};

			// Modal: this call does not return until the export window closes.
			exportReportWindow.ShowDialog();
		}

		private void OnFaceDatabaseClosed()
		{
			// Before any search has run, _lastQueryOptions is null and StartSearch returns at
			// once.
			StartSearch(_lastQueryOptions);
		}

		private void UpdateRecordInCatalog(object obj)
		{
			if (_selectedItem == null)
				return;
			// Same check as in AddToCatalog: without an archive frame the photo cannot be sent to
			// the catalog, so the user gets a message instead.
			if (!_selectedItem.IsArchiveFrameEnabled)
			{
				McMessageBox.ShowInfo(this, Strings.FaceRecognitionPlugin.Catalog.ErrorAddingNoArchive);
				return;
			}
			_faceContext.DatabasePresenter.UpdateRecord(_selectedItem.Photo, _selectedItem.Event);
		}


		/// <summary>
		/// 	Показывает предпросмотр на полный экран.
		/// </summary>
		private void ShowPreviewFullScreen()
		{
			// Also runs through the provider's NeedShowFullScreen event, not only the command; it
			// reads whatever record is selected at that moment.
			var recordVm = _selectedItem;
			if (!recordVm.IsArchiveFrameEnabled)
				return;
			_fullScreenController.Present(_archiveVideoViewer, false, true, true);

			// В контроллере используем Hide, чтобы сохранялось состояние – нет перезапуска.
			_archiveVideoViewer.Visibility = Visibility.Visible;

			// FullScreenControllerOnHidden removes this handler, so each presentation adds one
			// subscription and each close removes it.
			_fullScreenController.FullScreenClosed += FullScreenControllerOnHidden;

			// The event kind is passed to the viewer as the GUID of the event object's runtime
			// type.
			var eventType = recordVm.Event.GetType().GUID;

			// If the viewer reports the event can be drawn at this time, it is drawn at once;
			// otherwise the viewer first switches to the record's channel and time and draws the
			// event when the first frame arrives.
			if (_archiveVideoViewer.IsNeedVisualizeEvent(recordVm.DateTime))
			{
				_archiveVideoViewer.VisualizeEventImmidiate(eventType, recordVm.DateTime);
			}
			else
			{
				_archiveVideoViewer.SwitchToChannel(recordVm.ChannelId, recordVm.DateTime);
				_archiveVideoViewer.VisualizeEventAfterFrameCame(eventType, recordVm.DateTime);
			}
		}

		private void ShowPreviewFullScreenOnCommand(object o)
		{
			ShowPreviewFullScreen();
		}

		private void FullScreenControllerOnHidden()
		{
			_archiveVideoViewer.Visibility = Visibility.Hidden;
			_fullScreenController.FullScreenClosed -= FullScreenControllerOnHidden;
		}

		public void Dispose()
		{
			ScrollableListView.Dispose();
		}

		/// <summary>
		/// 	Пользователь нажал "Добавить в каталог".
		/// </summary>
		private void AddToCatalog(object o)
		{
			if (_selectedItem == null)
				return;
			if (!_selectedItem.IsArchiveFrameEnabled)
			{
				McMessageBox.ShowInfo(this, Strings.FaceRecognitionPlugin.Catalog.ErrorAddingNoArchive);
				return;
			}
			_faceContext.DatabasePresenter.AddNewRecord(_selectedItem.Id, _selectedItem.Photo, _selectedItem.Event);
		}

		/// <summary>
		/// 	Пользователь нажал "Изменить в каталоге".
		/// </summary>
		private void GoToCatalog(object o)
		{
			if (_selectedItem == null)
				return;
			_faceContext.DatabasePresenter.SelectRecord(_selectedItem.Id);
		}

		private void EndingRequest()
		{
			// Selecting the first row when the list finishes loading fills the selection-dependent
			// properties before SearchFinished is raised.
			ScrollableListView.SelectFirstIfNothingSelected();
			if (SearchFinished != null)
				SearchFinished.Invoke();
		}

		public void StartSearch(FaceReportSearchOptions queryOptions)
		{
			if (queryOptions == null)
				return;

			_lastQueryOptions = queryOptions;
			// Dispatcher.Invoke runs synchronously on the UI thread, so StartSearch can be called
			// from another thread; the running search is stopped before a new provider is built.
			Application.Current.Dispatcher.Invoke(() =>
			{
				ScrollableListView.StopSearch();
				// Descending order unless the search runs from the beginning; for example,
				// IsSearchFromBegin = true gives SortDesc = false.
				ScrollableListView.SortDesc = !queryOptions.UnifiedLogEventsSearchParams.IsSearchFromBegin;
			});

			// A new provider for each search, with its handlers attached and parameters set before
			// the list view receives it.
			var item = new FaceReportArchiveProvider(_faceContext);
			item.LicenseErrorDetected += () => IsLicenseError = true;
				item.NeedShowFullScreen += ShowPreviewFullScreen;
				item.SetParams(queryOptions.UnifiedLogEventsSearchParams, queryOptions.RawQueryOptions);

			Application.Current.Dispatcher.Invoke(() =>
			{			
				ScrollableListView.StartSearch(item);			
			});
		}
		private void SelectionChanged(IScrollableListViewItem item)
		{
			// A null item or an item of another type leads to the else branch, which clears the
			// selection state.
			FaceReportRecordVm recordVm = item as FaceReportRecordVm;
			if (recordVm != null)
			{
				SelectedFaceIsIdetified = recordVm.HasInCatalog;
				SelectedItemNotNull = true;

				// Detaching from the previous record keeps its late image load from setting
				// SelectedFaceItemLoaded for the new selection.
				if (_selectedItem != null)
					_selectedItem.FaceImageLoaded -= ViewItemOnFaceItemLoaded;

				_selectedItem = recordVm;
				// Состояние лица может уже быть загруженным.
				SelectedFaceItemLoaded = _selectedItem.IsFaceImageLoaded;
				_selectedItem.FaceImageLoaded += ViewItemOnFaceItemLoaded;
			}
			else
			{
				if (_selectedItem != null)
					_selectedItem.FaceImageLoaded -= ViewItemOnFaceItemLoaded;
				_selectedItem = null;
				SelectedFaceIsIdetified = null;
				SelectedItemNotNull = false;
			}
		}

		/// <summary>
		/// Raised only by the current selection, because SelectionChanged detaches the handler from
		/// every earlier record.
		/// </summary>
		private void ViewItemOnFaceItemLoaded()
		{
			SelectedFaceItemLoaded = true;
		}
	}
}
